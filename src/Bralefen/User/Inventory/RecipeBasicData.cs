/*
 * Holds the fixed fields of a recipe: id, product name, product index, product count, probability,
 * level and a failed-compose id. GetObjectData passes them to a SerializationInfo in declaration
 * order, with productName carrying the StringType.WIDE flag.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class RecipeBasicData : Serializable {
        public RecipeBasicData() {
            recipeId = 0;
            productName = string.Empty;
            productIndex = 0;
            // productCount is the only member here that starts above zero. As a byte, it holds at
            // most 255.
            productCount = 1;
            probability = 0;
            level = 0;
            failedComposeId = 0;
        }

        public uint recipeId { get; set; }
        public string productName { get; set; }
        public uint productIndex { get; set; }
        public byte productCount { get; set; }
        public uint probability { get; set; }
        public byte level { get; set; }
        public uint failedComposeId { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => recipeId);
            info.AddValue(() => productName, StringType.WIDE);
            info.AddValue(() => productIndex);
            info.AddValue(() => productCount);
            info.AddValue(() => probability);
            info.AddValue(() => level);
            info.AddValue(() => failedComposeId);
        }
    }
}
