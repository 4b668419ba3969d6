/*
 * Command codes for the inventory service, each one byte wide, with one enum for each direction.
 * Only IMAGE, COMPOSE_VITEMS_DATA and CHEST_VITEM_INFO have the same value in both enums.
 */
namespace Bralefen.Protocols {
    public enum InventoryServiceToUserCommandType : byte {
        IMAGE = 0,
        REPORT = 1,
        COMPOSE_VITEMS_DATA = 2,
        CHEST_VITEMS_DATA = 3,
        USER_DEPOT = 4,
        VITEM_ATTRIBUTE = 5,
        RECIPE_DATA = 6,
        COMPOSE_ITEM_DATA = 7,
        VITEM_MOVE = 8,
        SELL_DEPOT = 9,
        SELL_VITEM = 10,
        VITEMS_DATA_BY_RECIPE = 11,
        CHEST_VITEM_INFO = 17,
    }

    /// <summary>
    /// Names matching the other enum mostly have other values, so USER_DEPOT is 3 here but 4 going
    /// to the user.
    /// </summary>
    public enum InventoryUserToServiceCommandType : byte {
        IMAGE = 0,
        CHEST_VITEMS_DATA = 1,
        COMPOSE_VITEMS_DATA = 2,
        USER_DEPOT = 3,
        COMPOSE = 5,
        VITEM_MOVE = 6,
        RECIPE_IMAGE = 7,
        SELL_DEPOT = 8,
        SELL_VITEM = 9,
        VITEMS_DATA_BY_RECIPE = 10,
        RECIPE_DATA = 11,
        VITEM_ATTRIBUTE = 12,
        CHEST_VITEM_INFO = 17,
    }
}
