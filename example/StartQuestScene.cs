using UnityEngine;

public static partial class Program {
    private static void registerStartQuestScene() {
    }
}
