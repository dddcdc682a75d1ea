/*
 * Serializable model of one mail message: flags, header strings, size, uid neighbours and a tree
 * of MIME parts rooted at mainPart. GetHTML and GetPlainText both walk that tree with
 * ProcessPartsRecursive, which collects decoded text/html and text/plain bodies into two builders,
 * and then each returns one of them. FindCalendarSubPart searches the same tree depth-first for a
 * text/calendar part. Equals and == compare different fields, so the result depends on which one a
 * caller uses. TranslateFromQuotedPrintable is a standalone static helper for quoted-printable
 * text.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;
    using System.Text;

    [Serializable]
    public class MessageData {
        public uint uid;

        // FLAGS
        public bool isDeleted = false;
        public bool isSeen = false;
        public bool isReceiptChecked = false;
        public bool isRecent = false;
        public bool isDraft = false;
        public bool isFlagged = false;
        public bool isAnswered = false;

        public int size = 0;
        public string header = "";
        public string from = "";
        public string to = "";
        public string subject = "";
        public string date = "";

        // Extra header fields
        public string cc = "";
        public string replyTo = "";

        public DateTime internalDate = DateTime.MinValue;
        /// <summary>
        /// 0xFFFFFFFF is uint.MaxValue, the starting value of both uid neighbours.
        /// </summary>
        public uint lastMessageUid = 0xFFFFFFFF;
        public uint nextMessageUid = 0xFFFFFFFF;

        public int priority = 5;

        // The actual mime document
        public MessagePartData mainPart = new MessagePartData();

        public MessageData() {
        }
        /// <summary>
        /// Private, used only to build Empty.
        /// </summary>
        private MessageData(string header, string from, string to, string subject, string date) {
            this.header = header;
            this.from = from;
            this.to = to;
            this.subject = subject;
            this.date = date;
        }

        public override bool Equals(object obj) {
            #region Comparison logic
            // Any object that is not a MessageData, and null, returns false.
            MessageData testObj = obj as MessageData;
            if (testObj == (MessageData)null) {
                return false;
            }
            // Compares header, internalDate and the seven flags but not uid, while == compares
            // header and uid and ignores flags and dates, so the two can disagree.
            if (testObj.header == header &&
            testObj.internalDate == internalDate &&
            testObj.isDeleted == isDeleted &&
            testObj.isSeen == isSeen &&
            testObj.isReceiptChecked == isReceiptChecked &&
            testObj.isRecent == isRecent &&
            testObj.isDraft == isDraft &&
            testObj.isFlagged == isFlagged &&
            testObj.isAnswered == isAnswered) {
                return true;
            }
            return false;
            #endregion Comparison logic
        }

        public override int GetHashCode() {
            // Mixes header with internalDate at minute precision, formatted by the current
            // culture; objects that Equals treats as equal share header and internalDate, so their
            // hashes match.
            string hashString = header + internalDate.ToShortDateString() + internalDate.ToShortTimeString();
            return hashString.GetHashCode();
        }

        /// <summary>
        /// A null on only one side returns false.
        /// </summary>
        public static bool operator ==(MessageData lhs, MessageData rhs) {
            if (System.Object.ReferenceEquals(rhs, lhs)) {
                return true;
            }
            if ((System.Object)rhs == null || (System.Object)lhs == null) {
                return false;
            }
            // Messages with the same header and uid are equal here even when their flags differ.
            if (lhs.header == rhs.header &&
            lhs.uid == rhs.uid) {
                return true;
            }
            return false;
        }
        public static bool operator !=(MessageData lhs, MessageData rhs) {
            return !(lhs == rhs);
        }

        public MessagePartData FindCalendarSubPart(MessagePartData part) {
            // Matches by case-insensitive substring, so any type containing "text" with a subType
            // containing "calendar" qualifies. A null type or subType throws
            // NullReferenceException.
            if (part.type.ToLowerInvariant().IndexOf("text") > -1 && part.subType.ToLowerInvariant().IndexOf("calendar") > -1) {
                return part;
            }
            else {
                // Depth-first, and the first match wins: children are searched in order, and the
                // first calendar part found in any subtree is returned. The result is null when
                // the tree has none.
                foreach (MessagePartData subPart in part.MessageParts) {
                    MessagePartData calendarPart = FindCalendarSubPart(subPart);
                    if (calendarPart != null) {
                        return calendarPart;
                    }
                }
            }
            return null;
        }

        private void ProcessPartsRecursive(MessagePartData part, StringBuilder sbText, StringBuilder sbHTML, string defaultEncoding) {
            // A text part is added to one builder by subtype, and its children are still walked
            // afterwards.
            if (part.type.ToLowerInvariant().IndexOf("text") > -1) {
                if (part.subType.ToLowerInvariant().IndexOf("html") > -1) {
                    if (part.charSet == null || part.charSet.Length == 0) {
                        // An empty or null charSet is replaced with defaultEncoding on the part
                        // itself, so this call changes the tree and later decodes use the new
                        // charset. defaultEncoding must not be null.
                        if (defaultEncoding.Length > 0) {
                            part.charSet = defaultEncoding;
                        }
                    }
                    sbHTML.Append(part.GetDecodedString());
                }
                else if (part.subType.ToLowerInvariant().IndexOf("plain") > -1) {
                    if (part.charSet == null || part.charSet.Length == 0) {
                        if (defaultEncoding.Length > 0) {
                            part.charSet = defaultEncoding;
                        }
                    }
                    sbText.Append(part.GetDecodedString());
                }
            }

            // Every part is visited whatever its type, so text inside multipart containers is
            // collected in tree order and several text/plain parts are joined together.
            foreach (MessagePartData subPart in part.MessageParts) {
                ProcessPartsRecursive(subPart, sbText, sbHTML, defaultEncoding);
            }
        }

        public static string TranslateFromQuotedPrintable(string original) {
            // Soft line breaks ("=" followed by CRLF) are removed first so they are not read as
            // encoded bytes.
            original = original.Replace("=\r\n", "");
            string result;
            try {
                StringBuilder sb = new StringBuilder();
                // After the split, each later piece starts with the two hex digits that followed
                // an "=". Example: "a=3Db" splits into "a" and "3Db"; "3D" is 61, which gives
                // "a=b".
                string[] data = original.Split(new Char[] { '=' });

                for (int i = 0; i < data.Length; i++) {
                    string curString = data[i];
                    // first match is the text up until the first = character, which is taken as is
                    if (i == 0) {
                        sb.Append(curString);
                        continue;
                    }

                    // if we have a string longer than 2, the first two characters are a hex encoded byte followed by plain text
                    if (curString.Length > 2) {
                        string encodedPart = curString.Substring(0, 2);
                        // Each decoded byte becomes the char with the same code, 0 to 255.
                        char encodedChar = Convert.ToChar(Convert.ToInt32(encodedPart, 16));
                        sb.Append(encodedChar);
                        sb.Append(curString.Substring(2));
                        continue;
                    }

                    // exactly two characters are a single hex encoded byte
                    if (curString.Length == 2) {
                        char encodedChar = Convert.ToChar(Convert.ToInt32(curString, 16));
                        sb.Append(encodedChar);
                        continue;
                    }

                    // Pieces shorter than two characters, such as the one from a trailing "=" or
                    // from "==", are appended without their "=".
                    sb.Append(curString);
                }
                result = sb.ToString();
            }
            catch {
                // Any pair that is not hex makes Convert.ToInt32 throw, and then the input is
                // returned with soft breaks removed but otherwise undecoded.
                result = original;
            }
            return result;
        }

        public string GetHTML(string defaultEncoding) {
            StringBuilder sbText = new StringBuilder();
            StringBuilder sbHTML = new StringBuilder();
            ProcessPartsRecursive(mainPart, sbText, sbHTML, defaultEncoding);

            // If we have an html part, then return it
            if (sbHTML.Length > 0) {
                return sbHTML.ToString();
            }
            else {
                // The plain text is HTML-encoded, then CRLF line breaks are turned into <br>.
                return System.Net.WebUtility.HtmlEncode(sbText.ToString()).Replace("\r\n", "<br>");
            }
        }

        /// <summary>
        /// isTextPart tells the caller whether the result is plain text; when it is false, the
        /// string is HTML, or empty if neither kind was found.
        /// </summary>
        public string GetPlainText(out bool isTextPart, string defaultEncoding) {
            StringBuilder sbText = new StringBuilder();
            StringBuilder sbHTML = new StringBuilder();
            ProcessPartsRecursive(mainPart, sbText, sbHTML, defaultEncoding);

            // If we have a text part, then return it
            if (sbText.Length > 0) {
                isTextPart = true;
                return sbText.ToString();
            }
            else {
                // there is no plain text part so return the html part
                isTextPart = false;
                return sbHTML.ToString();
            }
        }
        /// <summary>
        /// Built with the private constructor, so all header strings are empty; one shared
        /// instance.
        /// </summary>
        public static MessageData Empty = new MessageData("", "", "", "", "");
    }
}
