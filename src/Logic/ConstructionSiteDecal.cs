/*
 * Empty marker component that SiteObjectsController collects under a construction to show or hide
 * along with the site.
 */
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    public class ConstructionSiteDecal : MonoBehaviour
    { }
}
