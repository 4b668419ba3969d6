/*
 * Bundles a RecipeBasicData and a RecipeVariationData and passes them to a SerializationInfo as
 * two nested objects, basic first.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class RecipeData : Serializable {
        public RecipeData() {
            // Both parts are created here, so a new instance has no null part unless a setter
            // later assigns one.
            basic = new RecipeBasicData();
            variation = new RecipeVariationData();
        }

        public RecipeBasicData basic { get; set; }
        public RecipeVariationData variation { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => basic);
            info.AddValue(() => variation);
        }
    }
}
