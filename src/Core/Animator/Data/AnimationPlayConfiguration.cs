namespace ElleLia.Core.Animator.Data
{
    public enum PlaySetMode
    {
        /// <summary>
        /// Restarts the state even while it is playing.
        /// </summary>
        ForceTo
    }

    public class AnimationPlayConfiguration
    {
        public float SpeedModifier { get; set; } = 1f;
        public PlaySetMode PlaySetMode { get; set; }
    }
}
