// Stand-in for UnityEngine.Assertions (src only imports the namespace): Assert checks that throw AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(userMessage == null ? message : message + "\n" + userMessage)
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException("Value was False", message);
            }
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition)
            {
                throw new AssertionException("Value was True", message);
            }
        }

        public static void IsNull<T>(T value, string message = null) where T : class
        {
            if (!IsNullLike(value))
            {
                throw new AssertionException("Value was not Null", message);
            }
        }

        public static void IsNotNull<T>(T value, string message = null) where T : class
        {
            if (IsNullLike(value))
            {
                throw new AssertionException("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
            {
                throw new AssertionException("Values are not equal.\nExpected: " + expected + " == " + actual, message);
            }
        }

        // a destroyed UnityEngine.Object counts as null, as in Unity
        private static bool IsNullLike(object value)
        {
            Object unityObject = value as Object;
            if (unityObject is object)
            {
                return unityObject == null;
            }
            return value == null;
        }
    }
}
