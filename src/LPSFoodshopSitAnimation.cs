/// <summary>
/// The pets sitting down in the food shop: plays for its time, then calls back once.
/// </summary>
public class LPSFoodshopSitAnimation : LPSFoodshopAnimation {
}
