/*
 * Keeps reaction rules in a list that starts empty and is serialized unwrapped, one ReactionRule
 * element per entry. RuleFactory appends to this list and finds entries by 1-based position.
 */
using System.Collections.Generic;

namespace R2ML
{
    public class ReactionRuleSet
    {
        [System.Xml.Serialization.XmlElement("ReactionRule", typeof(ReactionRule))]
        public List<ReactionRule> reactionRuleList = new List<ReactionRule>();

        public List<ReactionRule> getReactionRules()
        {
            return this.reactionRuleList;
        }

        public void setReactionRules(List<ReactionRule> param)
        {
            this.reactionRuleList = param;
        }
    }
}
