/*
 * Runs one formula-checker case table, the Russian plural-ending extension, and a tamper check on
 * the hidden HackSecureObject type. The tamper check reaches that type and AnalyticsClient's
 * static queue by reflection, so the cheat event can be read from a list the test owns.
 */
using System.Reflection;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.Utils;
using Xunit;

/// <summary>The rules of the project classes written for the build: conditions, plural endings, tamper check.</summary>
public class RulesTests {
    private static bool check(string condition) {
        // The state every formula case is checked against: steps 1 and 3 are done, and three items
        // are held with these counts.
        var steps = new List<int> { 1, 3 };
        var have = new List<ChangedItemObj> { new ChangedItemObj("меч", 1), new ChangedItemObj("монета", 3), new ChangedItemObj("стрела", 0) };
        // Maps each id to an item, so I1 to I4 resolve; I3 has a description but nothing held, and
        // I4 is held with count 0, which the cases expect to read as absent.
        var descriptions = new List<ItemObj> {
            new ItemObj("Меч", "меч", 1, 1, "true", "false", "false"),
            new ItemObj("Монета", "монета", 0, 2, "false", "false", "false"),
            new ItemObj("Щит", "щит", 1, 3, "true", "false", "false"),
            new ItemObj("Стрела", "стрела", 0, 4, "false", "false", "false"),
        };
        return ConditionChecker.checkCondition(condition, steps, have, descriptions);
    }

    /// <summary>
    /// A null formula counts as true, and I2:3 holds because three coins are held.
    /// </summary>
    [Theory]
    [InlineData(null, true)]
    [InlineData("S1", true)]
    [InlineData("!S2", true)]
    [InlineData("I1", true)]
    [InlineData("!I1", false)]
    [InlineData("I3", false)]
    [InlineData("!I3", true)]
    [InlineData("I2:3", true)]
    [InlineData("!I2:4", true)]
    [InlineData("!I2", false)]
    [InlineData("I4", false)]
    [InlineData("!I4", true)]
    [InlineData("S1 и S2", false)]
    [InlineData("S1 или S2", true)]
    [InlineData("S1 и\n(S2 или I3)", false)]
    public void conditionCheckerThroughNCalc(string condition, bool expected) {
        Assert.Equal(expected, check(condition));
    }

    [Fact]
    public void conditionCheckerRejectsABadFormulaAndAnUnknownItem() {
        Assert.StartsWith("Неправильно записана формула.", Assert.Throws<Exception>(() => check("S1 и")).Message);
        // The id 9 has no description, so resolving it throws instead of returning false.
        Assert.Contains("Description for item not found by id: 9", Assert.Throws<Exception>(() => check("I9")).Message);
    }

    [Fact]
    public void russianPluralPostfix() {
        string of(int count) {
            return count.getCorrectPostfix("эссенция", "эссенции", "эссенций");
        }
        // 1, 21 and 101 end in one but not in eleven; 111 goes to the many form because its last
        // two digits are 11.
        foreach (int one in new[] { 1, 21, 101 }) Assert.Equal("эссенция", of(one));
        foreach (int few in new[] { 2, 4, 22, 24 }) Assert.Equal("эссенции", of(few));
        foreach (int many in new[] { 0, 5, 11, 12, 14, 20, 25, 30, 111 }) Assert.Equal("эссенций", of(many));
    }

    [Fact]
    public void tamperedSecureValueReachesTheHackReaction() {
        // No scene here: AnalyticsClient's queue is given directly; the warning box has no objects
        // to show in and logs instead.
        FieldInfo dataField = typeof(AnalyticsClient).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
        var data = new AnalyticsClient.AnalyticData { unsendedEventList = new List<AnalyticsClient.Event>(), queuedEvents = new List<AnalyticsClient.Event>() };
        // Replacing the static data field gives the test its own empty queues to read events from.
        dataField.SetValue(null, data);
        Type secure = typeof(GameControl).Assembly.GetType("Assets.Resources.Scripts.Controls.HackSecureObject");
        object balance = Activator.CreateInstance(secure, 25);
        MethodInfo getValue = secure.GetMethod("getValue");
        Assert.Equal(25, getValue.Invoke(balance, null));
        // An untouched value reads back without queuing any event.
        Assert.Empty(data.unsendedEventList);

        FieldInfo stored = secure.GetField("value", BindingFlags.NonPublic | BindingFlags.Instance);
        // Editing the stored string in place changes what getValue returns without going through
        // the object's own setter.
        stored.SetValue(balance, ((string)stored.GetValue(balance)).Replace("999999975", "999990000"));
        Assert.Equal(10000, getValue.Invoke(balance, null));
        var cheat = Assert.Single(data.unsendedEventList);
        Assert.Equal("INCOME_CHEATING", cheat.eventName);
        Assert.Equal("2", cheat.parameters["reason"]);
    }
}
