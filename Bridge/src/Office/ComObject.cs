/*
 * Late-bound helpers that get properties, set properties and call methods on COM objects by name
 * through reflection, and release them. Each of the three invoking helpers returns the caught
 * exception as its result instead of throwing, so callers must check whether the returned object
 * is an Exception.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Bridge.Office
{
    internal static class ComObject
    {
        public static object GetProperty(object com, string property, object[] parameters = null)
        {
            try
            {
                return com.GetType().InvokeMember(property, BindingFlags.GetProperty, null, com, parameters);
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        public static object SetProperty(object comObject, string szProperty, object[] parameters)
        {
            try
            {
                return comObject.GetType().InvokeMember(szProperty, BindingFlags.SetProperty, null, comObject, parameters);
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        public static object InvokeMethod(object com, string method, params object[] parameters)
        {
            try
            {
                return com.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, com, parameters);
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        public static void DisposeObject(ref object com)
        {
            try
            {
                // The caller's reference is set to null only when the release succeeds; if it
                // throws, the reference is left as it was.
                Marshal.ReleaseComObject(com);
            }
            catch (Exception)
            {
                return;
            }

            com = null;
        }
    }
}
