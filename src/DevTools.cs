// Developer switches set from DevPanel.
public static class DevTools {

	public static bool isShowOppositionEntities;
	public static bool isUnlockScenarios;
	public static bool isAIPlayMoves;
}
