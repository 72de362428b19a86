namespace ElleLia.VF.ConstructionLights.Data
{
    /// <summary>
    /// Constructor lights are switched on by the construction that holds them once it is built.
    /// </summary>
    public enum ConstructionLightType
    {
        Default,
        Constructor
    }
}
