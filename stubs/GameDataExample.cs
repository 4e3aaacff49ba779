// A plain stand-in for the in-app billing: the boost is not paid for. Only a test's own call sets it.
public static class GameDataExample {
	public static bool IsBoostPurchased;
}
