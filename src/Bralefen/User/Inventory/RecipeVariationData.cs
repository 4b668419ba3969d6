/*
 * Holds a failure item count, a kinds byte, two arrays of material ids and material counts, and
 * start and expire times. GetObjectData passes all of them to a SerializationInfo in declaration
 * order.
 */
using System;
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class RecipeVariationData : Serializable {
        /// <summary>
        /// This constant sizes only the default arrays. The setters accept arrays of any length.
        /// </summary>
        public const byte MAX_MATERIAL_COUNT = 6;

        public RecipeVariationData() {
            failureItemCount = 1;
            kinds = 0;
            // Each new array has 6 zero entries, so a fresh instance lists six material ids of 0,
            // each with a count of 0.
            materialIds = new uint[MAX_MATERIAL_COUNT];
            materialCounts = new byte[MAX_MATERIAL_COUNT];
            startTime = DateTime.MinValue;
            expireTime = DateTime.MinValue;
        }

        public byte failureItemCount { get; set; }
        public byte kinds { get; set; }
        public uint[] materialIds { get; set; }
        public byte[] materialCounts { get; set; }
        public DateTime startTime { get; set; }
        public DateTime expireTime { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => failureItemCount);
            info.AddValue(() => kinds);
            info.AddValue(() => materialIds);
            info.AddValue(() => materialCounts);
            info.AddValue(() => startTime);
            info.AddValue(() => expireTime);
        }
    }
}
