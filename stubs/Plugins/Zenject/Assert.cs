// Stand-in for Zenject's ModestTree.Assert: checks that throw on failure.
using System;

namespace ModestTree
{
    public class AssertException : Exception
    {
        public AssertException(string message) : base(message)
        {
        }
    }

    public static class Assert
    {
        /// <summary>Throws when the two are not equal by object.Equals.</summary>
        public static void IsEqual(object left, object right)
        {
            if (!Equals(left, right))
            {
                throw new AssertException($"Assert hit! Expected '{right}' but found '{left}'.");
            }
        }
    }
}
