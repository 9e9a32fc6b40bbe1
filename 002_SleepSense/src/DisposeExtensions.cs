/*
 * Disposes a value that implements IDisposable and ignores anything else, null included.
 */
using System;

public static class DisposeExtensions
{
    public static void DisposeIfNeeded(this object value)
    {
        IDisposable disposable = value as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
        }
    }
}
