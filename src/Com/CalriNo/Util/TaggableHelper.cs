/*
 * Keeps arbitrary key-to-value tags for one owner in a small dictionary, so callers can attach and
 * read data by key.
 */
using System;
using System.Collections.Generic;

namespace Com.CalriNo.Util
{
    internal class ITaggableHelper : ITaggable 
    {
        // use dictionary to support some instances being ITaggable
        private Dictionary<Object, Object> tags = new Dictionary<Object, Object> (capacity: 1);

        /// <summary>
        /// Stores value under key and returns the previous value or null; a null value on an
        /// existing key removes it instead, and a null key makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public Object Tag (Object key, Object value)
        {
            Object retval;
            if (this.tags.TryGetValue (key, out retval) && value == null)
            { this.tags.Remove (key); return retval; }
            this.tags[key] = value;
            return retval;
        }

        public Object Tag (Object key)
        {
            Object retval;
            this.tags.TryGetValue (key, out retval);
            return retval;
        }

        internal void CopyTagsFrom (ITaggableHelper source)
        {
            foreach (KeyValuePair<Object, Object> tv in source.tags)
                this.tags[tv.Key] = tv.Value;
        }

        internal void Clear ()
        {
            this.tags.Clear();
        }
    }
}
