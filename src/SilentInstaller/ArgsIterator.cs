/*
 * Hands out command-line arguments one at a time in order, and returns an empty string once all
 * have been taken, so callers can stop without checking indexes.
 */
namespace SilentInstaller
{
    internal class ArgsIterator
    {
        private string[] _args;
        private int _currentIndex = 0;

        public ArgsIterator(string[] args)
        {
            this._args = args;
        }

        public string TakeNext()
        {
            if (this._currentIndex >= this._args.Length)
                return string.Empty;
            else
                return this._args[this._currentIndex++];
        }
    }
}
