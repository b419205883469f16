namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    using System.Collections.Generic;

    /// <summary>
    /// A list of captured messages kept in event-time order. AddInOrder locks on the collection
    /// itself, while FindMessage and Merge take no lock.
    /// </summary>
    internal class MessageCollection : List<CapturedMessage>
    {
        private IOMonitorSettings m_settings;

        internal MessageCollection(IOMonitorSettings settings)
        {
            m_settings = settings;
        }

        /// <summary>
        /// Finds the location the message should be inserted in the
        /// collection based on the timestam of the last messages
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        internal int AddInOrder(CapturedMessage message)
        {
            int insertAt;

            lock (this)
            {
                if (Count == 0)
                {
                    // add the message to the end of the list
                    this.Add(message);
                    insertAt = 0;
                }
                else if (message.Message.CompareEventTime(this[Count - 1].Message) >= 0)
                {
                    // add the message to the end of the list
                    this.Add(message);
                    insertAt = Count - 1;
                }
                else
                {
                    // walk backwards to find the insert point (rare)
                    // find the insert point, start at the end of the
                    // management list Always start at one element before
                    // the last. We always want to compare at least 2
                    // items

                    int i = Count - 2;
                    if (i >= 0)
                    {
                        // Walks back past every later message and inserts after the first one that
                        // is not later. Example: times [1,3,5] with a new 2 gives i=1, then 0,
                        // then stops, inserting at 1 to make [1,2,3,5].
                        while (message.Message.CompareEventTime(this[i].Message) < 0 && i >= 0)
                        {
                            i--;
                            if (i < 0)
                            {
                                // found beggining of the collection
                                break;
                            }
                        }
                    }

                    if (i >= -1)
                    {
                        Insert(i + 1, message);
                        insertAt = i + 1;
                    }
                    else
                    {
                        insertAt = -1;
                    }
                }
            }

            return insertAt;
        }

        /// <summary>
        /// Searches from the end and returns the newest match, or -1 if there is none. The match is
        /// exact equality on the raw input text, not on the parsed time.
        /// </summary>
        internal int FindMessage(string inputTimeStampString)
        {
            for (int n = this.Count - 1; n >= 0; n--)
            {
                if (inputTimeStampString == this[n].Message.TimeStamp.InputTimeStampString)
                {
                    return n;
                }
            }
            return -1;
        }

        /// <summary>
        /// Merge the exit message with an enter/activity message already in the collection that has the same (input/string) timestamp.
        /// Merges information in the passed message with the message in the collection if the time stamps match.
        /// </summary>
        /// <param name="exitMessage"></param>
        /// <param name="enterMessage"></param>
        /// <returns></returns>
        internal int Merge(IMessage exitMessage, ref IMessage enterMessage)
        {
            // On success, returns the stored message's index and replaces enterMessage with the
            // stored message. On -1, enterMessage is left unchanged.
            int location = FindMessage(exitMessage.TimeStamp.InputTimeStampString);

            if (location >= 0)
            {
                if (this[location].Message.Merge(exitMessage))
                {
                    // merge() succeeded, so restore this record to display
                    enterMessage = this[location].Message;
                    return location;
                }
            }

            // Failure to merge, don't display this record
            return -1;
        }
    }
}
