/*
 * Stores a DateTime as a long of UTC file-time ticks in a public field that Unity can serialize.
 * The DateTime property converts between the two and caches the last value set.
 */
using System;

namespace Flutter.Extensions
{
    [Serializable]
    public class SerializableDateTime
    {
        public long InternalDateTime;
        DateTime _dateTimeCache;
        bool _isCached;

        public SerializableDateTime(DateTime time)
        {
            this.DateTime = time;
        }

        public DateTime DateTime
        {
            get
            {
                // After deserialization, or for a fresh instance, _isCached is false. The getter
                // converts from InternalDateTime each time, because only the setter marks the
                // cache as valid.
                if (!_isCached)
                {
                    _dateTimeCache = DateTime.FromFileTimeUtc(InternalDateTime);
                }

                return _dateTimeCache;
            }
            set
            {
                _dateTimeCache = value;
                _isCached = true;
                // ToFileTimeUtc converts local times to UTC and throws for dates before the
                // file-time epoch. A reloaded value comes back with DateTimeKind.Utc, while the
                // cached value keeps whatever kind was set.
                InternalDateTime = value.ToFileTimeUtc();
            }
        }
    }
}
