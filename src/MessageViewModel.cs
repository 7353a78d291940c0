/*
 * Backs the chat screen. MessageDTO and GetMessageResponse carry server messages, Message is the
 * SQLite row, and MessageViewModel reads, sends and groups them. The user's own messages come from
 * local storage, while an admin's view of one contact comes from the sync service. Both lists pass
 * through GroupByDate, which puts a localized date header before each day's messages. Sending
 * stores the message locally first and adds the server id afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;

namespace Chronos
{
    #region dtos 

    public class MessageDTO
    {
        public int MessageID { get; set; }
        public int SenderID { get; set; }
        public int? RecipientID { get; set; }
        public string DateSend { get; set; }
        public string DateRead { get; set; }
        public string Content { get; set; }
        public string SenderFullName { get; set; }
    }

    public class GetMessageResponse : BaseResponse
    {
        [JsonProperty("Message")]
        public MessageDTO[] Messages { get; set; }
    }
    #endregion dtos

    #region models

    public class Message
    {
        /// <summary>
        /// ID is the local auto-increment key. ExternalID receives the server's id after a
        /// successful send.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public int ExternalID { get; set; }
        public int SenderID { get; set; }
        public int? RecipientID { get; set; }
        public string Content { get; set; }
        public DateTime DateSend { get; set; }
        public DateTime? DateRead { get; set; }
        public DateTime CreateDate { get; set; }
        public string SenderFullName { get; set; }

        /// <summary>
        /// IsHeader is not stored. It marks the date rows that GroupByDate inserts, whose only
        /// filled field is Content.
        /// </summary>
        [SQLite.Ignore]
        public bool IsHeader { get; set; }

        public bool IsMyMessage(int id)
        {
            return SenderID == id;
        }
    }

    #endregion models

    public class MessageViewModel : BaseViewModel
    {
        private ISyncService _syncService;

        public UserInfo CurrentUser { get; private set; }

        public MessageViewModel(IGeneralService service, ISyncService syncService) : base()
        {
            _service = service;
            _syncService = syncService;
            Keys = "'moi_meme','sync','messages','send_message','write_message_here','today','myself','sync_error','select_contact'";
            FillStrings();
            CurrentUser = _service.GetCurrentUser();
        }

        public string SyncMessages()
        {
            return _syncService.GetMessages();
        }

        public List<Message> GetMessages()
        {
            return GroupByDate(_service.GetMessages());
        }

        public List<Message> GetMessagesForAdmin(int userId)
        {
            return GroupByDate(_syncService.GetMessagesForAdmin(userId));
        }

        public List<ContactUser> Getusers()
        {
            return _service.GetUsers();
        }

        /// <summary>
        /// The local save comes before the send, so the message stays on the device even when
        /// sending fails. Only a positive returned id counts as success, and the local row is then
        /// updated with it as ExternalID.
        /// </summary>
        public void SendMessage(Message mess)
        {
            _service.SaveMessage(mess);
            var id = _syncService.SendMessage(mess);
            if (id > 0)
            {
                mess.ExternalID = id;
                _service.UpdateMessage(mess);
            }
        }
        /// <summary>
        /// Groups message IDs by the calendar day of DateSend in ascending date order, and emits a
        /// header row followed by that day's messages. Example: two messages on one day and one on
        /// the next give header, msg, msg, header, msg. Within a day, messages keep their input
        /// order. Each ID is looked up with Find, so duplicate IDs would repeat the first match.
        /// </summary>
        private List<Message> GroupByDate(List<Message> messages)
        {
            var myList = new List<Message>();
            foreach (var item in (from message in messages
                                  group message.ID by message.DateSend.Date into g
                                  orderby g.Key
                                  select new { Date = g.Key, IDs = g.ToList() }))
            {
                myList.Add(new Message { Content = GetDateString(item.Date), IsHeader = true });
                foreach (var id in item.IDs)
                {
                    myList.Add(messages.Find(m => m.ID == id));
                }
            }
            return myList;
        }
        /// <summary>
        /// Today gives the localized 'today' text. Other dates show the weekday, a two-digit day
        /// and the month name in the current culture, and a two-digit year is added when the date
        /// is not in the current year.
        /// </summary>
        private string GetDateString(DateTime date)
        {
            if (date == DateTime.Today)
            {
                return Loc("today");
            }
            if (date.Year == DateTime.Today.Year)
            {
                return date.ToString("dddd dd MMMM");
            }
            return date.ToString("dddd dd MMMM yy");
        }

        /// <summary>
        /// Resets the stored notification count to zero.
        /// </summary>
        public void RemoveNotificationCount()
        {
            _service.UpdateNotificationCount(0);
        }

        /// <summary>
        /// Refreshes contacts from the server. The returned string is discarded.
        /// </summary>
        public void SyncContacts()
        {
            _syncService.SyncUsers();
        }
    }
}
