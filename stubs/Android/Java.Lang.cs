// Stand-in for Xamarin's Java.Lang: Object, the base of every Java-bound object, and ICharSequence.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface ICharSequence
    {
        char CharAt(int index);

        int Length();
    }
}
