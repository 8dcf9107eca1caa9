using System.Collections.Generic;

namespace Assets.Resources.Scripts.MiniQuest.Structure
{
    /// <summary>
    /// A quest graph: steps by id, starting at getStartStep, with the descriptions of its items.
    /// </summary>
    public interface IMiniQuest
    {
        string name { get; }
        MiniStep getStartStep();
        MiniStep getStep(int stepId);
        List<ItemObj> getItemsDescriptions();
    }
}
