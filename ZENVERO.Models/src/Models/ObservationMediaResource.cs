/*
 * Links a media resource to an observation, with a sort position and a client creation time.
 */
using System;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class ObservationMediaResource
    {
        public Guid Id { get; set; }

        public long Position { get; set; }

        public DateTime ClientCreatedAt { get; set; }

        public MediaResource MediaResource { get; set; }

    }
}
