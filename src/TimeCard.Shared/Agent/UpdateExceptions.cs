/*
 * Two exception types with no message or data, so a catch can tell them apart only by their type.
 */
using System;

namespace Brabenia.TimeCard.Agent {

    public class UpdateAbortedException : Exception
    {
        public UpdateAbortedException() {
        }
    }

    public class InstallFailedException : Exception
    {
        public InstallFailedException() {
        }
    }
}
