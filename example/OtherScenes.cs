using UnityEngine;

public static partial class Program {
    private static void registerQuestScene() {
    }

    private static void registerStartQuestScene() {
    }

    private static void registerShopScene() {
    }

    private static void registerRatingScene() {
    }
}
