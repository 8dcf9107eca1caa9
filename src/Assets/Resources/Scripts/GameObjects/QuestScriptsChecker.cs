/*
 * Runs the inherited container check for MQR when the base calls runChecks.
 */
using Assets.Resources.Scripts.MiniQuest;

namespace Assets.Resources.Scripts.GameObjects {
	public class QuestScriptsChecker : ScriptContainerChecker {
		protected override void runChecks() {
			check<MQR>();
		}
	}
}
