namespace Com.CalriNo.Util
{
    /// <summary>
    /// Both overloads return object, so callers must cast the result.
    /// </summary>
    internal interface ITaggable
    {
        /// <summary>
        /// Tag the object to hold an addendum.
        /// </summary>
        object Tag(object key, object value);
        /// <summary>
        /// Check to see if something has been tagged.
        /// </summary>
        object Tag(object key);
    }
}
