/// <summary>
/// Three enums identify items, pets and rooms, and each member's value is a multiple of 1000
/// starting at zero.
/// </summary>
public enum ITEM
{
    HAT = 0,
    CLOCK = 1000,
    GIFT = 2000,
    BAG = 3000,
    LANTERN = 4000,
    CAKE = 5000,
    ITEM7 = 6000,
    MILKSHAKE = 7000,
}

public enum PET
{
    MINKA = 0,
    PENNY = 1000,
    PEPPER = 2000,
    RUSSEL = 3000,
    SUNIL = 4000,
    VINIE = 5000,
    ZOE = 6000,
}

public enum ROOM
{
    PET_SHOP = 0,
    DAY_CAMP = 1000,
    DAY_SPA = 2000,
    BEDROOM = 3000,
    ROOF = 4000,
    FOOD_SHOP = 5000,
}
