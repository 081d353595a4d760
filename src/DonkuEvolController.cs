/*
 * Chooses the code a pet evolves into. Rules are registered per state key, each pairing a target
 * code with attribute ranges parsed from JSON and with lists of hidden and common parent codes.
 * checkEvol first collects targets whose ranges all contain the pet's current attributes and whose
 * hidden-parent list holds the current code. Failing that, it collects targets whose common-parent
 * list holds the code, then picks one at random. A lazily created shared instance holds the rule
 * table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Core.System;


public class DonkuEvolController
{
    private static DonkuEvolController mDonkuEvolController;

    public static DonkuEvolController Instance
    {
        get
        {
            // The instance is created on first access, and every caller shares its rule table
            // afterwards.
            if(mDonkuEvolController == null)
            {
                mDonkuEvolController = new DonkuEvolController();
            }
            return mDonkuEvolController;
        }
    }

    public class GrowthAttribute
    {
        public float strengh;
        public float agility;
        public float stamina;

        public Range creative = Range.zero;     // 창의력
        public Range leadership = Range.zero;   // 리더십
        public Range sociability = Range.zero;  // 사회성
        public Range kindness = Range.zero;     // 친절
        public Range endurance = Range.zero;    // 인내력

        public GrowthAttribute(string jsonStr)
        {
            var node = JSONNode.Parse(jsonStr);
            // Element 0 of the array must be an object with keys O, C, E, A and N, each a
            // two-number array giving the Range ends. If the node is null or empty, all ranges
            // stay Range.zero.
            if(node != null && node.Count > 0)
            {
                var creative = node[0]["O"].AsArray; // 창의력
                var leadership = node[0]["C"].AsArray; // 리더십
                var sociability = node[0]["E"].AsArray; // 사회성
                var kindness = node[0]["A"].AsArray; // 친절
                var endurance = node[0]["N"].AsArray; // 인내력

                this.creative = new Range(creative[0].AsInt, creative[1].AsInt);
                this.leadership = new Range(leadership[0].AsInt, leadership[1].AsInt);
                this.sociability = new Range(sociability[0].AsInt, sociability[1].AsInt);
                this.kindness = new Range(kindness[0].AsInt, kindness[1].AsInt);
                this.endurance = new Range(endurance[0].AsInt, endurance[1].AsInt);
            }
        }
    }

    public class EvolParentGroup
    {
        private List<int> hiddenParentEvolGroup = new List<int>();
        private List<int> commonParentEvolGroup = new List<int>();

        public EvolParentGroup(string jsonStr)
        {
            var node = JSONNode.Parse(jsonStr);
            if(node != null && node.Count > 0)
            {
                // Element 1 lists hidden-parent codes and element 2 common-parent codes. Only
                // membership is checked later.
                var hiddenNode = node[1].AsArray;
                foreach(JSONNode n in hiddenNode)
                {
                    int code = n.AsInt;
                    hiddenParentEvolGroup.Add(code);
                }

                var commenNode = node[2].AsArray;
                foreach(JSONNode n in commenNode)
                {
                    int code = n.AsInt;
                    commonParentEvolGroup.Add(code);
                }
            }
        }

        public bool isHiddenParent(int code)
        {
            return hiddenParentEvolGroup.Contains(code);
        }

        public bool isCommonParent(int code)
        {
            return commonParentEvolGroup.Contains(code);
        }
    }

    public class EvolRule
    {
        private int targetCode = 0;
        private int growthRate = 0;
        private int state;
        private GrowthAttribute attribute;
        private EvolParentGroup parentGroup;

        private float creative;
        private float leadership;
        private float sociability;
        private float kindness;
        private float endurance;

        public EvolRule(int code, int st, GrowthAttribute attri, EvolParentGroup parents)
        {
            this.targetCode = code;
            this.state = st;
            this.attribute = attri;
            this.parentGroup = parents;
        }

        public int TargetDonkuCode { get { return targetCode; } set { targetCode = value; } }
        public int GrowthRate { get { return growthRate; } set { growthRate = value; } }
        public int State { get { return state; } set { state = value; } }
        public GrowthAttribute Attribute { get { return attribute; } set { attribute = value; } }

        public bool isHiddenParent(int code)
        {
            return parentGroup.isHiddenParent(code);
        }

        public bool isCommonParent(int code)
        {
            return parentGroup.isCommonParent(code);
        }

        public bool checkEvolRule(McPetDef.McPetGrowthState growthState, CurrentGrowthAttribute cur, int code)
        {
            // All five current values must fall in their ranges and the code must be a hidden
            // parent.
            if (attribute.creative.InRange(cur.creative) && attribute.leadership.InRange(cur.leadership) && attribute.kindness.InRange(cur.kindness) &&
                    attribute.sociability.InRange(cur.sociability) && attribute.endurance.InRange(cur.endurance) && isHiddenParent(code))
            {
                return true; 
            }
            return false; 
        }

        public bool checkCommonEvolRule(int code)
        {
            if (isCommonParent(code))
            {
                return true;
            }

            return false;
        }
    };

    public struct CurrentGrowthAttribute
    {
        public float creative;
        public float leadership;
        public float sociability;
        public float kindness;
        public float endurance;
    }

    Dictionary<int, List<EvolRule> > rules = new Dictionary<int, List<EvolRule> >();

    public int checkEvol(McPetDef.McPetGrowthState currentState, CurrentGrowthAttribute curAttr, int curCode)
    {
        // Rule lists are keyed two above the numeric growth state, so state value 1 looks up key
        // 3. Callers of addEvolRules must use the same offset, and a missing key yields -1.
        int st = (int)currentState + 2;
        List<int> resultStates = new List<int>();
        List<EvolRule> currentEvolRules;
        if(!rules.TryGetValue(st, out currentEvolRules))
        {
            return -1;
        }

        foreach(var rule in currentEvolRules)
        {
            if(rule.checkEvolRule(currentState, curAttr, curCode))
            {
                resultStates.Add(rule.TargetDonkuCode);
            }
        }

        // Common-parent rules are tried only when no hidden-parent rule matched, so a hidden match
        // always wins.
        if (resultStates.Count == 0)
        {
            foreach (var rule in currentEvolRules)
            {
                if (rule.checkCommonEvolRule(curCode))
                {
                    resultStates.Add(rule.TargetDonkuCode);
                }
            }
        }

        // The int overload of Random.Range excludes its upper end, giving an index from 0 to
        // Count-1. A target listed by several matching rules is proportionally more likely to be
        // picked.
        return resultStates.Count > 0 ? resultStates[UnityEngine.Random.Range(0, resultStates.Count)] : -1;
    }

    public void addEvolRules(int st, EvolRule r)
    {
        // GetOrConstruct supplies the list for key st, so several rules can share one key.
        rules.GetOrConstruct(st, true).Add(r);
    }
}
