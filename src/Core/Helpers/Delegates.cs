namespace ElleLia.Helpers
{
    public delegate bool BoolDelegate<in T>(T p_value);
    public delegate float FloatDelegate();

    public enum BoolDelegateOperation
    {
        /// <summary>True when any member returns true.</summary>
        POSITIVE_ALL_RESULTS,
        /// <summary>False when any member returns false.</summary>
        NEGATIVE_ALL_RESULTS
    }

    /// <summary>
    /// Calls every member of a multicast delegate and combines the results.
    /// </summary>
    public static class DelegateExtensions
    {
        public static float InvokeAllMembers(this FloatDelegate p_delegate)
        {
            float sum = 0;
            foreach (FloatDelegate member in p_delegate.GetInvocationList())
            {
                sum += member();
            }
            return sum;
        }

        public static bool InvokeAllMembers<T>(this BoolDelegate<T> p_delegate, BoolDelegateOperation p_operation, T p_value)
        {
            bool positive = p_operation == BoolDelegateOperation.POSITIVE_ALL_RESULTS;
            bool result = !positive;
            foreach (BoolDelegate<T> member in p_delegate.GetInvocationList())
            {
                if (member(p_value) == positive)
                {
                    result = positive;
                }
            }
            return result;
        }
    }
}
