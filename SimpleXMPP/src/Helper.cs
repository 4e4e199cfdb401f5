namespace SimpleXMPP
{
    static class Helper
    {
        /// <summary>
        /// Splits a thread "id;date" into the id of the message answered and the rest. Without a ';'
        /// the whole text is the id and date is null; an empty or missing thread gives two nulls.
        /// </summary>
        internal static void ParseThread(string thread, out string threadId, out string date)
        {
            threadId = string.IsNullOrEmpty(thread) ? null : thread;
            date = null;
            int i = threadId == null ? -1 : thread.IndexOf(';');
            if (i >= 0)
            {
                threadId = thread.Substring(0, i);
                date = thread.Substring(i + 1);
            }
        }
    }
}
