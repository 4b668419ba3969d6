/*
 * Ties a recipe id to a success attribute, a failure attribute and a list of further
 * VitemAttribute entries. GetObjectData passes all four members to a SerializationInfo.
 */
using System.Collections.Generic;
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class RecipeInfo : Serializable {
        public RecipeInfo() {
            recipeId = 0;
            // The two attribute objects and the list are created here, so a fresh instance passes
            // default-valued objects and an empty list instead of nulls.
            succeededAttribute = new VitemAttribute();
            failedAttribute = new VitemAttribute();
            attributes = new List<VitemAttribute>();
        }

        public uint recipeId { get; set; }
        public VitemAttribute succeededAttribute { get; set; }
        public VitemAttribute failedAttribute { get; set; }
        public List<VitemAttribute> attributes { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => recipeId);
            info.AddValue(() => succeededAttribute);
            info.AddValue(() => failedAttribute);
            info.AddValue(() => attributes);
        }
    }
}
