/*
 * Acts as the client side of a request-and-reply exchange over a pipe. Each call opens a new
 * connection to PHPipeName, writes one message, reads one reply, then disconnects and closes the
 * handle in a finally block, so no connection outlives a call. A message is an enum name,
 * optionally followed by a separator marker and text. Queries return the reply, while
 * notifications read it and discard it.
 */
namespace Revit.PrintHarness
{
    using System;
    using Revit.PrintHarness.PHUtility;

    public class PipeClient
    {
        /// <summary>
        /// Any connection error propagates to the caller, and nothing here retries.
        /// </summary>
        private IntPtr ConnectToPipe(string pipeName)
        {
            try
            {
                return PipeHelper.ClientConnect(pipeName);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public string GetRevitProjectFileFromPHL()
        {
            return SendMessage(ReceiveMessage.PrintJobFileName);
        }

        public string GetNextViewFromPHL()
        {
            return SendMessage(ReceiveMessage.NextView);
        }

        public void UpdateStatusToPHL(PostMessage msgType)
        {
            NotifyMessage(msgType, false);
        }

        public void PostJobError(string txt)
        {
            NotifyMessageAndText(PostMessage.SetJobError, txt, false);
        }

        public void PostFatalErrorInfor(string txt)
        {
            NotifyMessageAndText(PostMessage.SetFatalError, txt, true);
        }

        public void NotifyKillorRestartInfor(PostMessage msg)
        {
            NotifyMessage(msg, true);
        }

        public string SendMessage(ReceiveMessage msg)
        {
            IntPtr pipe = this.ConnectToPipe(PHPipeInfo.PHPipeName);
            try
            {
                PipeHelper.WriteData(pipe, msg.ToString());

                string returnMsg = PipeHelper.ReadData(pipe);
                // The other side answers with EmptyStringGUID when it has no value. That marker
                // becomes null here, so callers such as GetNextViewFromPHL see null rather than
                // the marker.
                if (PHPipeInfo.EmptyStringGUID == returnMsg)
                    returnMsg = null;

                return returnMsg;
            }
            finally
            {
                PipeHelper.Disconnect(pipe);
                PipeHelper.CloseClient(pipe);
            }
        }

        public void NotifyMessage(PostMessage msg, bool returnImmediately)
        {
            NotifyMessage(msg.ToString(), returnImmediately);
        }

        public void NotifyMessageAndText(PostMessage msgType, string msgText, bool returnImmediately)
        {
            // A job error with text T, for example, becomes "SetJobError", then SeparatorGUID,
            // then T.
            string msg = msgType.ToString() + PHPipeInfo.SeparatorGUID + msgText;
            NotifyMessage(msg, returnImmediately);
        }

        private void NotifyMessage(string msg, bool returnImmediately)
        {
            IntPtr pipe = this.ConnectToPipe(PHPipeInfo.PHPipeName);

            // The no-wait marker is appended to the message text, but a reply is still read below
            // before disconnecting. Fatal-error and kill/restart notices pass true.
            if (returnImmediately)
                msg = msg + PHPipeInfo.NoWaitMsgBackID;

            try
            {
                PipeHelper.WriteData(pipe, msg);
                PipeHelper.ReadData(pipe);
            }
            finally
            {
                PipeHelper.Disconnect(pipe);
                PipeHelper.CloseClient(pipe);
            }
        }
    }
}
