/*
 * Shows a calendar invitation carried in a mail message and lets the user accept it, decline it or
 * remove a cancelled event; it also sends cancellation notices for events the user organizes. The
 * host sets msg, and optionally DeleteMessage and NavigateTarget, before Page_Load runs. Page_Load
 * parses the message's calendar part and fills the labels differently for a reply, a cancellation
 * or an invitation. Each button handler re-parses the same part and reads the user's whole stored
 * calendar through RemoteWrapper. It then replaces the entry that has the event's UID, writes the
 * full list back, redisplays and finally calls DeleteMessage. The stored Accepted text is the
 * state shared between the handlers and the display: a leading '!' marks a decline, and any other
 * non-empty text is the time of acceptance.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Standards.Calendaring;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.UserControls
{
    /// <summary>
    /// This control displays controls to handle message submitted calendar event invitations. 
    /// </summary>
    public class EventInvitation : UserControl
    {
        /// <summary>
        /// Delete a processed invitation message
        /// </summary>
        public delegate void DeleteMessageDelegate();
        /// <summary>
        /// The message.
        /// </summary>
        public MessageData msg;
        /// <summary>
        /// The folder name.
        /// </summary>
        public string FolderName;
        /// <summary>
        /// Called after an invitation has been processed so the message can be deleted.
        /// </summary>
        public DeleteMessageDelegate DeleteMessage;
        /// <summary>
        /// The target window used when navigating to the calendar event.
        /// </summary>
        public string NavigateTarget = "_parent";

        /// <summary>
        /// These fields are bound to the controls in the .ascx markup by matching ID. A field and
        /// its markup ID must be renamed together, or the field stays null and the handlers and
        /// DisplayInvitation throw when they use it.
        /// </summary>
        protected HtmlGenericControl VCalendarArea;
        protected Label EventAboutLabel;
        protected HtmlGenericControl ButtonRow;
        protected ButtonBarIcon AcceptImageButton;
        protected ButtonBarIcon DeclineImageButton;
        protected ButtonBarIcon btnDelete;
        protected ButtonBarIcon CalendarImageButton;
        protected GlobalizedLabel Globalizedlabel5;
        protected Label EventSubjectLabel;
        protected GlobalizedLabel Globalizedlabel9;
        protected Label EventAttendeesLabel;
        protected GlobalizedLabel Globalizedlabel10;
        protected Label EventWhenLabel;
        protected GlobalizedLabel Where;
        protected Label EventWhereLabel;
        protected Label DescriptionLabel;
        protected HtmlGenericControl AlreadyAcceptedArea;
        protected Label AcceptedLabel;

        /// <summary>
        /// Wires up the click handlers of the accept, decline and delete buttons.
        /// </summary>
        /// <param name="e">Empty event argument</param>
        protected override void OnInit(EventArgs e)
        {
            // The handlers are attached during Init, before postback events are raised, so a click
            // on Accept, Decline or Delete reaches its handler. CalendarImageButton gets no
            // handler here because it only navigates through NavigateURL.
            this.AcceptImageButton.Click += new EventHandler(this.AcceptImageButton_Click);
            this.DeclineImageButton.Click += new EventHandler(this.DeclineImageButton_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);

            base.OnInit(e);
        }

        /// <summary>
        /// This event is called when the server control is loaded.
        /// Displays the invitation contained in the message, if a message is set.
        /// </summary>
        /// <param name="sender">
        /// The sending object
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a message nothing is parsed, and every label and button keeps its markup
            // default.
            if (this.msg == null)
            {
                return;
            }

            DisplayInvitation();
        }

        /// <summary>
        /// The page string.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The page string.
        /// </returns>
        private string PageString(string id)
        {
            // Resource keys are prefixed here, so an id of "HasAccepted" looks up
            // "Invitation_HasAccepted".
            return ResourceManager.GetGlobalResourceString("Invitation_" + id);
        }

        /// <summary>
        /// The display invitation.
        /// </summary>
        private void DisplayInvitation()
        {
            // The visibility state is reset first, because this method runs again after each
            // button click. Only the invitation branch below shows AlreadyAcceptedArea again.
            this.VCalendarArea.Visible = true;
            this.AlreadyAcceptedArea.Visible = false;

            VCalendar cal;
            MessagePartData mspdCal;
            try
            {
                // Any failure to find or decode the calendar part ends the display quietly, with
                // the labels left as they were.
                mspdCal = this.msg.FindCalendarSubPart(this.msg.mainPart);
                cal = VCalendar.Parse(mspdCal.GetDecodedString());
            }
            catch
            {
                return;
            }
            // Only the first event of the calendar is shown, even when the message carries
            // several.
            Event evt = cal.EventList[0];
            if (evt == null)
            {
                return;
            }

            // A REPLY is an attendee's answer to the user's own event, so accept and decline make
            // no sense here. Instead the calendar button opens the stored event, looked up by UID.
            if (cal.Method == MethodTypes.REPLY)
            {
                this.AcceptImageButton.Visible = false;
                this.DeclineImageButton.Visible = false;
                this.CalendarImageButton.Visible = true;

                this.CalendarImageButton.NavigateURL = "Calendar/frmEvent.aspx?details=true&edit=" + evt.UID;
                CalendarImageButton.NavigateTarget = NavigateTarget;
                this.EventSubjectLabel.Text = HttpUtility.HtmlEncode(evt.Summary);

                string attendeesText = "";
                // Each attendee becomes one line. For a reply, the line is followed by the
                // localized text for an accepted or declined status.
                foreach (Attendee att in evt.AttendeeList)
                {
                    string address = att.Address;
                    // The prefix test ignores case. Substring(7) drops exactly the seven
                    // characters of "MAILTO:".
                    if (address.ToUpperInvariant().StartsWith("MAILTO:"))
                    {
                        address = address.Substring(7);
                    }
                    // The participation status is compared in lower case, so "ACCEPTED" and
                    // "accepted" both match.
                    if (att.ParticipationStatus.ToLowerInvariant() == "accepted")
                    {
                        attendeesText += address + " " + this.PageString("HasAccepted") + "\r\n";
                    }
                    else if (att.ParticipationStatus.ToLowerInvariant() == "declined")
                    {
                        attendeesText += address + " " + this.PageString("HasDeclined") + "\r\n";
                    }
                    else
                    {
                        attendeesText += address + "\r\n";
                    }
                }

                // The EventReply resource is a format string whose {0} receives the HTML-encoded
                // sender.
                this.EventAboutLabel.Text = string.Format(this.PageString("EventReply"), HttpUtility.HtmlEncode(this.msg.from));
                // The text is encoded first and the line breaks are replaced afterwards, so the
                // only markup in the label is the inserted <br>.
                this.EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendeesText).Replace("\r\n", "<br>");
                // The start is shifted by the user's time zone bias for that date, and the same
                // adjusted value is used for the date line and the second line below.
                this.EventWhenLabel.Text = cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)).ToLongDateString();
                // For the en-US UI culture the second line is the recurrence rule described from
                // the adjusted start. Every other culture gets the start's time of day instead.
                if (System.Globalization.CultureInfo.CurrentUICulture.Name == "en-US")
                {
                    this.EventWhenLabel.Text += "<br />" + HttpUtility.HtmlEncode(evt.RRule.Describe(cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date))));
                }
                else
                {
                    this.EventWhenLabel.Text += "<br />" + cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)).ToLongTimeString();
                }
                this.EventWhereLabel.Text = HttpUtility.HtmlEncode(evt.Location);
                this.DescriptionLabel.Text = HttpUtility.HtmlEncode(evt.Description).Replace("\r\n", "<br>");
                this.VCalendarArea.Visible = true;
            }
            else if (cal.Method == MethodTypes.CANCEL)
            {
                // For a cancellation, the remove button is shown only when the user's stored
                // calendar still holds an event with the same UID, so removal is offered only when
                // there is something to remove.
                CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain,
                                                                       Global.CurrentUser.userName, "");
                foreach (CalendarEventData eventData in calData.Events)
                {
                    // Matching stops at the first stored entry with this UID.
                    if (eventData.UID.EqualsInvariant(evt.UID))
                    {
                        this.btnDelete.Visible = true;
                        break;
                    }
                }

                // A cancellation offers no response and no calendar link; at most the remove
                // button is shown.
                this.AcceptImageButton.Visible = false;
                this.DeclineImageButton.Visible = false;
                this.CalendarImageButton.Visible = false;

                this.CalendarImageButton.NavigateURL = "Calendar/frmEvent.aspx?details=true&edit=" + evt.UID;
                this.CalendarImageButton.NavigateTarget = NavigateTarget;
                this.EventSubjectLabel.Text = HttpUtility.HtmlEncode(evt.Summary);

                string attendeesText = "";
                foreach (Attendee att in evt.AttendeeList)
                {
                    string address = att.Address;
                    if (address.ToUpperInvariant().StartsWith("MAILTO:"))
                    {
                        address = address.Substring(7);
                    }
                    attendeesText += address + "\r\n";
                }

                this.EventAboutLabel.Text = string.Format(this.PageString("Cancel"), HttpUtility.HtmlEncode(this.msg.from));
                // Besides line breaks, commas and semicolons inside attendee addresses are also
                // turned into separate lines.
                this.EventAttendeesLabel.Text =
                    HttpUtility.HtmlEncode(attendeesText).Replace(",", "<br>").Replace(";", "<br>").Replace("\r\n",
                                                                                                            "<br>");
                this.EventWhenLabel.Text = cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)).ToLongDateString();
                if (System.Globalization.CultureInfo.CurrentUICulture.Name == "en-US")
                {
                    this.EventWhenLabel.Text += "<br />" + HttpUtility.HtmlEncode(evt.RRule.Describe(cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date))));
                }
                else
                {
                    this.EventWhenLabel.Text += "<br />" + cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)).ToLongTimeString();
                }
                this.EventWhereLabel.Text = HttpUtility.HtmlEncode(evt.Location);
                this.DescriptionLabel.Text = HttpUtility.HtmlEncode(evt.Description).Replace("\r\n", "<br>");
                this.VCalendarArea.Visible = true;
            }
            else
            {
                // For an invitation, the calendar link stays hidden unless a stored acceptance is
                // found below.
                this.CalendarImageButton.Visible = false;
                CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain,
                                                                       Global.CurrentUser.userName, "");
                foreach (CalendarEventData eventData in calData.Events)
                {
                    // The stored entry with the invitation's UID decides which buttons appear.
                    // With no entry, accept and decline keep their markup visibility.
                    if (eventData.UID == evt.UID)
                    {
                        // An entry whose Accepted text is null or empty leaves the buttons
                        // untouched.
                        if (eventData.Accepted != null && eventData.Accepted != "")
                        {
                            // A leading '!' is the decline marker written by
                            // DeclineImageButton_Click. For example, "!" followed by a timestamp
                            // shows DeclinedOn with just the timestamp, because Substring(1) drops
                            // the marker.
                            if (eventData.Accepted[0] == '!')
                            {
                                // After a decline, Accept stays available so the user can still
                                // change their mind, while Decline is hidden.
                                this.AcceptImageButton.Visible = true;
                                this.DeclineImageButton.Visible = false;
                                this.CalendarImageButton.Visible = false;
                                this.AlreadyAcceptedArea.Visible = true;
                                this.AcceptedLabel.Text =
                                    string.Format(this.PageString("DeclinedOn"), eventData.Accepted.Substring(1));
                                break;
                            }
                            else
                            {
                                this.CalendarImageButton.NavigateURL = "Calendar/frmEvent.aspx?details=true&edit=" + evt.UID;
                                this.CalendarImageButton.NavigateTarget = NavigateTarget;

                                // For an accepted entry, Data holds the full invitation text saved
                                // at acceptance. It is parsed again only to compare Sequence
                                // numbers with the incoming message.
                                VCalendar accCal = VCalendar.Parse(eventData.Data);
                                Event accEvt = accCal.EventList[0];
                                // Equal sequences mean this exact version was already accepted, so
                                // only the calendar link and the acceptance time are shown.
                                if (accEvt.Sequence == evt.Sequence)
                                {
                                    this.AcceptImageButton.Visible = false;
                                    this.DeclineImageButton.Visible = false;
                                    this.CalendarImageButton.Visible = true;
                                    this.AlreadyAcceptedArea.Visible = true;
                                    this.AcceptedLabel.Text =
                                        string.Format(this.PageString("AcceptedOn"), eventData.Accepted);
                                }
                                else if (accEvt.Sequence < evt.Sequence)
                                {
                                    // The stored copy is older, for example stored sequence 2
                                    // against incoming 3, so the message updates the event. Accept
                                    // and decline keep their visibility so the update can be
                                    // answered, and the loop goes on.
                                    this.AlreadyAcceptedArea.Visible = true;
                                    this.AcceptedLabel.Text = this.PageString("AnOlderVersionWasFound");
                                    this.CalendarImageButton.Visible = true;
                                }
                                else
                                {
                                    // The stored copy is newer, for example stored 4 against
                                    // incoming 3, so this message is outdated. Both responses are
                                    // hidden and the search stops.
                                    this.AlreadyAcceptedArea.Visible = true;
                                    this.AcceptedLabel.Text = this.PageString("ANewerVersionWasFound");
                                    this.AcceptImageButton.Visible = false;
                                    this.DeclineImageButton.Visible = false;
                                    this.CalendarImageButton.Visible = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                this.EventSubjectLabel.Text = HttpUtility.HtmlEncode(evt.Summary);

                string attendeesText = "";
                foreach (Attendee att in evt.AttendeeList)
                {
                    string address = att.Address;
                    if (address.ToUpperInvariant().StartsWith("MAILTO:"))
                    {
                        address = address.Substring(7);
                    }
                    // A common name is shown quoted before the address in angle brackets. The
                    // later HTML encoding makes the brackets display literally.
                    if (att.CommonName != null && att.CommonName != "")
                    {
                        attendeesText += "\"" + att.CommonName + "\" <" + address + ">\r\n";
                    }
                    else
                    {
                        attendeesText += address + "\r\n";
                    }
                }

                // InvitedTo is a format string that receives the HTML-encoded sender.
                this.EventAboutLabel.Text = string.Format(this.PageString("InvitedTo"), HttpUtility.HtmlEncode(this.msg.from));
                this.EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendeesText).Replace("\r\n", "<br>");
                this.EventWhenLabel.Text = cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)).ToLongDateString();
                if (System.Globalization.CultureInfo.CurrentUICulture.Name == "en-US")
                {
                    this.EventWhenLabel.Text += "<br />" + HttpUtility.HtmlEncode(evt.RRule.Describe(cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date))));
                }
                else
                {
                    this.EventWhenLabel.Text += "<br />" + cal.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)).ToLongTimeString();
                }
                this.EventWhereLabel.Text = HttpUtility.HtmlEncode(evt.Location);
                this.DescriptionLabel.Text = HttpUtility.HtmlEncode(evt.Description).Replace("\r\n", "<br>");
                this.VCalendarArea.Visible = true;
            }
        }

        /// <summary>
        /// The btn delete_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // The calendar is taken again from the message rather than from the display,
                // because the parsed objects from Page_Load are not kept across the postback.
                MessagePartData mspdCal = this.msg.FindCalendarSubPart(this.msg.mainPart);
                VCalendar cal = VCalendar.Parse(mspdCal.GetDecodedString());

                CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain,
                                                                       Global.CurrentUser.userName, "");
                // For each event in the message, the first stored entry with the same UID is
                // removed, and then the whole list is written back.
                foreach (Event evt in cal.EventList)
                {
                    string uid = evt.UID;
                    // Remove if the UID already exists
                    for (int j = 0; j < calData.Events.Count; j++)
                    {
                        CalendarEventData eventData = (CalendarEventData)calData.Events[j];
                        if (eventData.UID.EqualsInvariant(uid))
                        {
                            calData.Events.Remove(eventData);
                            break;
                        }
                    }
                    // UpdateCalendarEvents receives the complete list, so anything removed from
                    // calData is gone from the stored calendar.
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain,
                                                       Global.CurrentUser.userName, "", calData);

                    // Redisplaying and the DeleteMessage callback run inside the loop, once for
                    // each event in the message. Any exception skips the rest without notice.
                    this.DisplayInvitation();

                    if (this.DeleteMessage != null)
                    {
                        this.DeleteMessage();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The accept image button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void AcceptImageButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The accept flow: build the stored entry, answer the organizer if asked to, then
                // replace the stored entry and save.
                MessagePartData mspdCal = this.msg.FindCalendarSubPart(this.msg.mainPart);
                VCalendar cal = VCalendar.Parse(mspdCal.GetDecodedString());
                CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
                // The new entry keeps the whole invitation text, so DisplayInvitation can later
                // compare its Sequence. Accepted holds the local time text, which never starts
                // with '!'.
                CalendarEventData newData = new CalendarEventData();
                newData.UID = cal.EventList[0].UID;
                newData.Data = cal.ToString();
                newData.Accepted = DateTime.Now.ToString();
                foreach (Event evt in cal.EventList)
                {
                    // Find the attendee that the invitation was addressed to
                    foreach (Attendee att in evt.AttendeeList)
                    {
                        string address = att.Address;
                        // The user is found among the attendees by their own address, after a
                        // leading "MAILTO:" is removed.
                        if (address.StartsWith("MAILTO:"))
                        {
                            address = address.Substring(7);
                        }
                        if (address == Global.CurrentUser.EmailAddress)
                        {
                            // A reply is sent only when this attendee's RSVP value, as text,
                            // equals "TRUE" in any case. Otherwise the event is saved silently.
                            if (att.RSVP.ToString().ToUpperInvariant() == "TRUE")
                            {
                                // Respond that we are accepting the invitation
                                string to = evt.OrganizedBy.Address;
                                // The reply goes to the organizer's address, with the same prefix
                                // removed.
                                if (to.StartsWith("MAILTO:"))
                                {
                                    to = to.Substring(7);
                                }
                                // The reply copies the event's identifying fields, including UID
                                // and Sequence, so the organizer's side can match it. The only
                                // attendee listed is the current user, with status ACCEPTED.
                                VCalendar reply = new VCalendar();
                                reply.Method = MethodTypes.REPLY;
                                Event attEvt = new Event();
                                attEvt.UID = evt.UID;
                                attEvt.OrganizedBy = evt.OrganizedBy;
                                attEvt.DateStart = evt.DateStart;
                                attEvt.DateEnd = evt.DateEnd;
                                attEvt.Location = evt.Location;
                                attEvt.Transparent = evt.Transparent;
                                attEvt.Sequence = evt.Sequence;
                                attEvt.TimeStamp = evt.TimeStamp;
                                attEvt.Summary = evt.Summary;
                                attEvt.Class = evt.Class;
                                Attendee newAtt = new Attendee();
                                newAtt.Address = "MAILTO:" + Global.CurrentUser.EmailAddress;
                                newAtt.ParticipationStatus = "ACCEPTED";
                                attEvt.AttendeeList.Add(newAtt);
                                reply.EventList.Add(attEvt);
                                UserMailSettingsData settings =
                                    RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                                // Reply-To falls back to the user's own address when the
                                // configured value is blank after trimming.
                                string replyto = settings.replyToAddress.Trim();
                                if (replyto.Length == 0)
                                {
                                    replyto = Global.CurrentUser.EmailAddress;
                                }
                                // Failures while building or sending the reply are swallowed, so
                                // the acceptance is still saved below.
                                try
                                {
                                    string dispName = settings.UserContactInfo.DisplayAs.Trim();
                                    string from = Global.CurrentUser.EmailAddress;
                                    if (dispName.Length > 0)
                                    {
                                        // With a display name, the sender becomes "Name"
                                        // <address>; otherwise it is the bare address.
                                        from = "\"" + dispName + "\" <" + from + ">";
                                    }
                                    // The body is the REPLY calendar, sent as text/calendar with
                                    // method=REPLY, in the user's text encoding and base64
                                    // transfer encoding.
                                    MimeMessageCreator message =
                                        new MimeMessageCreator("text", "calendar; method=REPLY", settings.textEncoding,
                                                               MIMETransferEncoding.BASE64);
                                    message.Data = reply.ToString();
                                    message.From = from;
                                    // The subject is the localized Accepted text plus the event
                                    // summary, header-encoded in the user's text encoding. Only
                                    // the encoded text of the result is used.
                                    message.Subject = Encoder.EncodeHeaderString(this.PageString("Accepted") + " " + attEvt.Summary, settings.textEncoding,
                                                                                 "Subject: ").text;
                                    message.To = to;
                                    message.SetHeader("Reply-To", replyto);
                                    RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress,
                                                              new[] { to }, message.ToString());
                                }
                                catch
                                {
                                }
                                // After the first matching attendee the attendee loop stops, and
                                // the next event in the message is checked.
                                break;
                            }
                        }
                    }
                }
                // Check if event already exists
                for (int i = 0; i < calData.Events.Count; i++)
                {
                    // Only the first stored entry with the same UID is removed before the new one
                    // is added.
                    if (((CalendarEventData)calData.Events[i]).UID == newData.UID)
                    {
                        // Remove from list
                        calData.Events.Remove(calData.Events[i]);
                        break;
                    }
                }
                // Add accepted event to list
                calData.Events.Add(newData);
                // The full list, now holding the new entry, replaces the user's stored calendar.
                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", calData);

                this.DisplayInvitation();

                if (this.DeleteMessage != null)
                {
                    // The host's delete callback runs only after the save succeeded. An exception
                    // earlier in the method jumps to the empty catch and skips it.
                    this.DeleteMessage();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The decline image button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void DeclineImageButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The decline flow records the decline locally first, then answers the organizer,
                // and saves the calendar last.
                MessagePartData mspdCal = this.msg.FindCalendarSubPart(this.msg.mainPart);
                VCalendar cal = VCalendar.Parse(mspdCal.GetDecodedString());
                CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
                // UID of the event
                CalendarEventData newData = new CalendarEventData();
                newData.UID = cal.EventList[0].UID;
                // Unlike an acceptance, the stored Data is a minimal PUBLISH calendar holding only
                // the UID. The decline branch of DisplayInvitation never parses it.
                newData.Data = "BEGIN:VCALENDAR\r\nMETHOD:PUBLISH\r\nBEGIN:VEVENT\r\nUID:" + newData.UID + "\r\nEND:VEVENT\r\nEND:VCALENDAR";
                // The '!' prefix is what DisplayInvitation reads as a decline. The rest is the
                // local decline time.
                newData.Accepted = "!" + DateTime.Now.ToString();
                // Remove if the UID already exists
                for (int i = 0; i < calData.Events.Count; i++)
                {
                    if (((CalendarEventData)calData.Events[i]).UID == newData.UID)
                    {
                        calData.Events.Remove(calData.Events[i]);
                        break;
                    }
                }
                // The entry is only added to the in-memory list here; it is written to storage
                // after the replies have been attempted.
                calData.Events.Add(newData);

                foreach (Event evt in cal.EventList)
                {
                    // Notify organizer that the recipient has declined
                    foreach (Attendee att in evt.AttendeeList)
                    {
                        string address = att.Address;
                        if (address.StartsWith("MAILTO:"))
                        {
                            address = address.Substring(7);
                        }
                        if (address == Global.CurrentUser.EmailAddress)
                        {
                            if (att.RSVP.ToString().ToUpperInvariant() == "TRUE")
                            {
                                // Respond that we are declining the invitation
                                string to = evt.OrganizedBy.Address;
                                if (to.StartsWith("MAILTO:"))
                                {
                                    to = to.Substring(7);
                                }
                                VCalendar reply = new VCalendar();
                                reply.Method = MethodTypes.REPLY;
                                Event attEvt = new Event();
                                attEvt.UID = evt.UID;
                                attEvt.OrganizedBy = evt.OrganizedBy;
                                attEvt.DateStart = evt.DateStart;
                                attEvt.DateEnd = evt.DateEnd;
                                attEvt.Location = evt.Location;
                                attEvt.Transparent = evt.Transparent;
                                attEvt.Sequence = evt.Sequence;
                                attEvt.TimeStamp = evt.TimeStamp;
                                attEvt.Summary = evt.Summary;
                                attEvt.Class = evt.Class;
                                Attendee newAtt = new Attendee();
                                newAtt.Address = "MAILTO:" + Global.CurrentUser.EmailAddress;
                                // The reply matches the accept reply in every field except the
                                // DECLINED participation status.
                                newAtt.ParticipationStatus = "DECLINED";
                                attEvt.AttendeeList.Add(newAtt);
                                reply.EventList.Add(attEvt);
                                UserMailSettingsData settings =
                                    RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                                string replyto = settings.replyToAddress.Trim();
                                if (replyto.Length == 0)
                                {
                                    replyto = Global.CurrentUser.EmailAddress;
                                }
                                try
                                {
                                    string dispName = settings.UserContactInfo.DisplayAs.Trim();
                                    string from = Global.CurrentUser.EmailAddress;
                                    if (dispName.Length > 0)
                                    {
                                        from = "\"" + dispName + "\" <" + from + ">";
                                    }
                                    MimeMessageCreator message =
                                        new MimeMessageCreator("text", "calendar; method=REPLY", settings.textEncoding,
                                                               MIMETransferEncoding.BASE64);
                                    message.Data = reply.ToString();
                                    message.From = from;
                                    // The subject uses the localized Declined text, encoded like
                                    // the accept subject.
                                    message.Subject = Encoder.EncodeHeaderString(this.PageString("Declined") + " " + attEvt.Summary, settings.textEncoding,
                                                                                 "Subject: ").text;
                                    message.To = to;
                                    message.SetHeader("Reply-To", replyto);
                                    RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress,
                                                              new[] { to }, message.ToString());
                                }
                                catch
                                {
                                }
                                break;
                            }
                        }
                    }
                }
                // One save covers the decline entry. It runs even when no reply was sent because
                // no attendee matched or RSVP was not TRUE.
                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", calData);

                this.DisplayInvitation();

                if (this.DeleteMessage != null)
                {
                    this.DeleteMessage();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends a CANCEL message for calItem to every attendee other than the current user, but
        /// only if the current user organizes at least one of its events. The work is done on a
        /// copy parsed from calItem's text, so the incremented Sequence and the prefixed Summary go
        /// into the sent message, not into calItem.
        /// </summary>
        public static void CancelInvitation(VCalendar calItem)
        {
            VCalendar cal = VCalendar.Parse(calItem.ToString());
            List<string> toAddrs = new List<string>();
            string subject = "";
            bool editorIsOrganizer = false;
            foreach (Event evt in cal.EventList)
            {
                // The subject ends up as the last event's summary, read before the canceled prefix
                // is added to it.
                subject = evt.Summary;
                foreach (Attendee att in evt.AttendeeList)
                {
                    string addr = att.Address;
                    if (addr.StartsWithInvariant("MAILTO:"))
                    {
                        addr = addr.Substring(7);
                    }
                    // The user's own address is left out. An attendee listed in several events is
                    // added once per event.
                    if (!addr.EqualsInvariant(Global.CurrentUser.EmailAddress))
                    {
                        toAddrs.Add(addr);
                    }
                }
                // The organizer test compares the full address, including the "MAILTO:" prefix,
                // against the user's address.
                if (evt.OrganizedBy.Address.EqualsInvariant("MAILTO:" + Global.CurrentUser.EmailAddress))
                {
                    editorIsOrganizer = true;
                }
                // Update the sequence since this is a change.
                // This prevents someone from putting the event back on the calendar by accepting an old invite.
                evt.Sequence++;
                // The summary inside the sent calendar carries the localized canceled prefix,
                // joined to the summary with a colon.
                evt.Summary = ResourceManager.GetGlobalResourceString("@Canceled") + ": " + evt.Summary;
            }
            // Nothing is sent when there are no other attendees, or when the current user
            // organizes none of the events.
            if (toAddrs.Count == 0 || !editorIsOrganizer) return;

            // The method is set only after that check, so only the copy that is actually sent is
            // marked CANCEL.
            cal.Method = MethodTypes.CANCEL;
            UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            string replyto = settings.replyToAddress.Trim();
            // As in the replies, a blank Reply-To setting falls back to the user's own address.
            if (replyto.Length == 0) replyto = Global.CurrentUser.EmailAddress;
            try
            {
                string dispName = settings.UserContactInfo.DisplayAs.Trim();
                string from = Global.CurrentUser.EmailAddress;
                if (dispName.Length > 0) from = "\"" + dispName + "\" <" + from + ">";

                // The cancellation is sent as text/calendar with method=CANCEL, base64-encoded in
                // the user's text encoding.
                MimeMessageCreator message = new MimeMessageCreator("text", "calendar; method=CANCEL", settings.textEncoding, MIMETransferEncoding.BASE64);
                message.Data = cal.ToString();
                message.From = from;
                message.Subject = Encoder.EncodeHeaderString(ResourceManager.GetGlobalResourceString("@Canceled") + ": " + subject, settings.textEncoding, "Subject: ").text;
                // The To header joins the recipients with ", ". The trim removes stray commas or
                // spaces at either end.
                message.To = String.Join(", ", toAddrs.ToArray()).Trim(new char[] { ',', ' ' });
                message.SetHeader("Reply-To", replyto);
                // Delivery uses the same recipient list as the header, passed as an array. A
                // failure here or in building the message is swallowed by the catch below.
                RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, toAddrs.ToArray(), message.ToString());
            }
            catch
            {
            }
        }
    }
}
