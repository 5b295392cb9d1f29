/*
 * Keeps the tags seen during reading: each non-blank read is trimmed, matched by Id against the
 * list, added if new, and its count raised, and the matched or added tag becomes LastTag. RFIDTag
 * holds an Id and that read count.
 */
using System;
using System.Collections.Generic;

namespace SelvaVel.Model
{
    public class DeviceMemory
    {
        private RFIDTag _lastTag = new RFIDTag();
        private List<RFIDTag> _tags = new List<RFIDTag>();

        public List<RFIDTag> Tags
        {
            get { return _tags; }
            set { _tags = value;  }
        }

        public RFIDTag LastTag
        {
            get { return _lastTag; }
        }

        public int TagsReadQty
        {
            get { return Tags.Count; }
        }

        public Boolean isLastTagValid
        {
            // LastTag is null after ClearLastTag, so the null check comes before asking the tag.
            get { return LastTag == null ? false : LastTag.isValid; }
        }

        public void ClearLastTag()
        {
            _lastTag = null;
        }
        public void ClearTagList()
        {
            _tags.Clear();
        }
        public void Clear()
        {
            ClearLastTag();
            ClearTagList();
        }

        public void ProcessRead(String tagread)
        {
            // Blank or whitespace-only reads are ignored and leave LastTag unchanged.
            if (tagread.Trim().Length == 0) return;

            // Ids are stored trimmed and the read is looked up trimmed, so "A1" and " A1 " are one
            // entry.
            _lastTag = FindTag(tagread.Trim());
            if(_lastTag == null)
            {
                _lastTag = NewTag(tagread);
                Tags.Add(LastTag);
            }

            // For reads "A1", " A1 " and "B2" the list holds A1 with Qtd 2 and B2 with Qtd 1, and
            // LastTag is B2.
            LastTag.MaisUmRegistro();
        }

        private RFIDTag NewTag(String tagId)
        {
            return new RFIDTag { Id = tagId };
        }

        private RFIDTag FindTag(String tagid)
        {
            // Find returns the first match or null, and ProcessRead takes null as a new tag.
            return Tags.Find(item => item.Id == tagid);
        }
    }

    public class RFIDTag
    {
        private String _id;
        private int _qtd;

        public String Id
        {
            get { return _id; }
            set { _id = value.Trim(); }
        }
        public int Qtd
        {
            get { return _qtd; }
        }

        public Boolean isValid
        {
            get {
                if (String.IsNullOrEmpty(_id)) return false;
                return true;
            }
        }

        public RFIDTag() { }
        public RFIDTag (String id) { this.Id = id; }

        public void MaisUmRegistro() { _qtd++; }

        public override String ToString() { return Id; }
    }

}
