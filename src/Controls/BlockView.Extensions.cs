/*
 * Disposes every item of a sequence even when some Dispose calls throw: after a failure, the rest
 * are disposed by recursion on the same enumerator, then the exception is rethrown.
 */
namespace Alrato.DiG.CAD.Main.Controls;

internal static class BlockViewExtensionMethods
{
    public static void DisposeItems<T>(this System.Collections.Generic.IEnumerable<T> items) where T : System.IDisposable
    {
        DisposeItems(items.GetEnumerator());
    }

    private static void DisposeItems(System.Collections.IEnumerator e)
    {
        while (e.MoveNext())
        {
            try
            {
                (e.Current as System.IDisposable)?.Dispose();
            }
            catch
            {
                // If a later Dispose also throws, that exception leaves through this call, so the
                // rethrow below never runs.
                DisposeItems(e);
                throw;
            }
        }
    }
}
