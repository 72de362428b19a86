using System;
using JetBrains.Annotations;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Presentation
{
    /// <summary>
    /// Wwise events for radial menu buttons, assigned in the inspector.
    /// </summary>
    [Serializable]
    public class ConstructionUISFXCollection
    {
        public AK.Wwise.Event SelectButtonSFX;
        public AK.Wwise.Event CancelButtonSFX;
        public AK.Wwise.Event HoverButtonSFX;
    }

    /// <summary>
    /// UI parts of one radial slot; Icon and LockIcon may be left empty.
    /// </summary>
    [Serializable]
    public class RadialElement
    {
        public LayoutElement LayoutElement;
        public Image Background;
        [CanBeNull] public Image Icon;
        [CanBeNull] public Image LockIcon;
    }
}
