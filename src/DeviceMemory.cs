/*
 * Keeps a list of distinct tag ids with a read count for each, and remembers the tag from the
 * latest read. ProcessRead either bumps an existing entry or adds a new one.
 */
using System.Collections.Generic;
using System;

namespace SelvaVel
{
    public class DeviceMemory
    {
        /// <summary>
        /// Starts as a blank tag that is not in the list. After ClearLastTag, LastTag returns null
        /// until the next non-blank read.
        /// </summary>
        private RFIDTag _lastTag = new RFIDTag();
        private List<RFIDTag> _tags = new List<RFIDTag>();

        public List<RFIDTag> Tags { get => _tags; set => _tags = value; }

        public RFIDTag LastTag()
        {
            return _lastTag;
        }

        public void ClearLastTag()
        {
            _lastTag = null;
        }

        public void ClearTagList() {
            _tags.Clear();
        }

        public void ProcessRead(string tagread)
        {
            // Whitespace-only reads are ignored and leave the last tag unchanged.
            if (tagread.Trim().Length == 0)
                return;

            // Matching uses the untrimmed string, so " A" and "A" become separate entries.
            _lastTag = FindTag(tagread);
            if (_lastTag != null)
            {
                _lastTag.MaisUmRegistro();
                return;
            }

            RFIDTag tag = new RFIDTag();
            tag.Id = tagread;
            tag.MaisUmRegistro();
            Tags.Add(tag);
            _lastTag = tag;
        }

        private RFIDTag FindTag(string tagid) {
            return Tags.Find(item => item.Id == tagid);
        }
    }
}
