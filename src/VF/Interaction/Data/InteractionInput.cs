namespace ElleLia.VF.Interaction.Data
{
    /// <summary>
    /// An input that can start an interaction; the scene config binds each to an action.
    /// </summary>
    public enum InteractionInput
    {
        Primary,
        Secondary
    }
}
