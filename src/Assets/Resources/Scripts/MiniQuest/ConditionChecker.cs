/*
 * Evaluates quest conditions written as formulas. S<id> means a step has been passed, I<id> or
 * I<id>:<amount> means an item is held, "!" negates a predicate, "+" is or, "*" is and, and
 * parentheses group terms. Each predicate is replaced with 1 or 0, and the resulting arithmetic is
 * evaluated with NCalc; a result above 0 means true. For example, "S3*!I7:2", with step 3 passed
 * and one unit of a non-singular item 7 held, becomes "1*1", which is 1 and therefore true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Resources.Scripts.Utils;
using NCalc;
using Resources.Scripts.Controls;

namespace Assets.Resources.Scripts.MiniQuest
{
    public class ConditionChecker
    {
        public static bool checkCondition(string condition, List<int> stepsPassed, List<ChangedItemObj> itemsHave,
            List<ItemObj> itemDescriptions)
        {
            // A null or empty condition always passes.
            if (condition == null || condition == String.Empty)
            {
                return true;
            }

            var processedString = processPredicates(stepsPassed, itemsHave, itemDescriptions, condition);
            return evaluateString(processedString) > 0;
        }

        /// <summary>
        /// Replaces only the first match. A predicate that appears twice is therefore replaced once
        /// each time the loop reaches it.
        /// </summary>
        private static string replaceFirstOccurrence(string Source, string Find, string Replace)
        {
            int Place = Source.IndexOf(Find);
            return Source.Remove(Place, Find.Length).Insert(Place, Replace);
        }

        private static string processPredicates(List<int> stepsPassed, List<ChangedItemObj> itemsHave,
            List<ItemObj> itemDescriptions, string condition)
        {
            var result = getFixedText(condition);
            // Splitting on the brackets and operators leaves just the predicate tokens; the
            // operators stay in result.
            var predicates = result.Split(new[] {'(', ')', '*', '+'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var predicate in predicates)
            {
                bool isNotExist = predicate[0] == '!';
                // Anything not starting with S after the "!" is removed is treated as an item
                // predicate.
                if (predicate.Replace("!", String.Empty)[0] == 'S')
                {
                    var stringStepId = predicate.Replace("!", String.Empty).Replace("S", String.Empty);
                    var stepId = Convert.ToInt32(stringStepId);
                    var isCompleted = stepsPassed.Contains(stepId);
                    // This is an exclusive or with the negation. For example, "!S4" with step 4
                    // passed gives "0", and "S4" gives "1".
                    result = replaceFirstOccurrence(result, predicate, isNotExist != isCompleted ? "1" : "0");
                }
                else
                {
                    var stringItemId = predicate.Replace("!", String.Empty).Replace("I", String.Empty);
                    int charIdx;
                    if (stringItemId.IndexOf(":", StringComparison.Ordinal) == -1)
                    {
                        charIdx = stringItemId.Length;
                    }
                    else
                    {
                        charIdx = stringItemId.IndexOf(":", StringComparison.Ordinal);
                    }

                    // The id is the text before ":", or the whole token when there is no ":".
                    var id = Convert.ToInt32(stringItemId.Substring(0, charIdx));
                    var itemDescription = itemDescriptions.FirstOrDefault(obj => obj.id == id);
                    if (itemDescription == null)
                    {
                        // An item id with no description stops evaluation of the whole condition.
                        throw new Exception("Description for item not found by id: " + id + ", condition: " + condition);
                    }

                    var itemStatus = itemsHave.FirstOrDefault(obj => obj.name == itemDescription.name);
                    // Negated items: one never owned counts as absent. A singular item that is
                    // owned counts as present. Otherwise, with no amount the count must be 0, and
                    // with an amount the count must be below it; for example, "!I5:3" with 2 held
                    // gives "1".
                    if (isNotExist)
                    {
                        string valToReplace;
                        if (itemStatus == null)
                        {
                            valToReplace = "1";
                        }
                        else if (itemDescription.isSingular())
                        {
                            valToReplace = "0";
                        }
                        else
                        {
                            var amount = getAmountOfItemFromPredicat(predicate);

                            if (amount == 0)
                            {
                                valToReplace = itemStatus.number == 0 ? "1" : "0";
                            }
                            else
                            {
                                valToReplace = itemStatus.number < amount ? "1" : "0";
                            }
                        }

                        result = replaceFirstOccurrence(result, predicate, valToReplace);
                    }
                    else
                    {
                        if (itemStatus == null)
                        {
                            result = replaceFirstOccurrence(result, predicate, "0");
                        }
                        else if (itemDescription.isSingular())
                        {
                            result = replaceFirstOccurrence(result, predicate, "1");
                        }
                        else
                        {
                            // With no ":" the amount is 0 and "I5" needs at least one, so it is
                            // the opposite of "!I5" for an entry with count 0.
                            var amount = getAmountOfItemFromPredicat(predicate);
                            result = replaceFirstOccurrence(result, predicate,
                                itemStatus.number >= Math.Max(amount, 1) ? "1" : "0");
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when there is no ":". It returns the number after ":" when that parses, and
        /// returns 1 after logging when it does not. For example, "I5:3" gives 3.
        /// </summary>
        private static int getAmountOfItemFromPredicat(string predicate)
        {
            const int defaultAmount = 1;
            var sepPos = predicate.IndexOf(":", StringComparison.Ordinal);
            if (sepPos == -1)
            {
                return 0;
            }

            var stringAmount = predicate.Substring(sepPos + 1, predicate.Length - (sepPos + 1));
            var amount = defaultAmount;
            try
            {
                amount = Convert.ToInt32(stringAmount);
            }
            catch (Exception)
            {
                SimpleLogger.Error("Can't convert token in predicate: " + predicate + ", token: " + stringAmount);
            }

            return amount;
        }

        private static string getFixedText(string text)
        {
            // The word for "or" is replaced before the single letter for "and". Otherwise the
            // letter inside that word would become "*" first.
            text = text.Replace("или", "+");
            text = text.Replace('и', '*');
            // Removing spaces and newlines leaves tokens that Convert.ToInt32 can parse.
            text = text.Replace("\n", String.Empty);
            text = text.Replace(" ", String.Empty);
            return text;
        }

        /// <summary>
        /// Any NCalc parse or evaluation error is rethrown with a general formula error message,
        /// wrapping the original exception.
        /// </summary>
        public static int evaluateString(string text)
        {
            try
            {
                var expression = new Expression(text);
                return (int) expression.Evaluate();
            }
            catch (Exception e)
            {
                throw new Exception("Неправильно записана формула. ", e);
            }
        }
    }
}
