using System;

namespace InstallerLib.Utils.FlagRequester
{
    public enum EMessageRequestType
    {
        Ok,
        YesNo,
        OkCancel,
    }

    public enum EMessageRequestStyle
    {
        Normal,
        Warn,
        Error,
        None,
        Exclamation,
        Question,
    }

    /// <summary>A message box the installer asks its front end to show.</summary>
    public class MessageRequestData
    {
        public string Message { get; set; }
        public string Title { get; set; }
        public EMessageRequestType MessageRequestType { get; set; }
        public EMessageRequestStyle MessageRequestStyle { get; set; }
    }

    /// <summary>
    /// Hands the installer's messages and questions to its front end. The GUI registers a handler
    /// that shows a message box and answers true for Yes or OK; without a handler (the silent
    /// installer) a message is only logged and a question gets its default answer.
    /// </summary>
    public class MessageBoxHandler
    {
        private readonly Action<string> log;
        private Func<MessageRequestData, bool> handler;

        /// <param name="log">Where messages go that no front end shows.</param>
        public MessageBoxHandler(Action<string> log)
        {
            this.log = log;
        }

        public void RegisterHandler(Func<MessageRequestData, bool> handler)
        {
            this.handler = handler;
        }

        public void DisplayMessage(MessageRequestData messageRequestData)
        {
            if (handler != null)
                handler(messageRequestData);
            else
                log?.Invoke(messageRequestData.Title + ": " + messageRequestData.Message);
        }

        /// <summary>
        /// Asks the question and returns the answer: the front end's (inverted when
        /// inverseUIAnswer is set, for a question that the box puts the other way round), or
        /// defaultValue when there is no front end.
        /// </summary>
        public bool RequestFlag(bool defaultValue, MessageRequestData messageRequestData, bool inverseUIAnswer = false)
        {
            if (handler == null)
            {
                log?.Invoke(string.Format("{0}: {1} -> {2}", messageRequestData.Title, messageRequestData.Message, defaultValue ? "ja" : "nein"));
                return defaultValue;
            }
            bool answer = handler(messageRequestData);
            return inverseUIAnswer ? !answer : answer;
        }
    }
}
