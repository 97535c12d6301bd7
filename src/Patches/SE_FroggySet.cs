/*
 * Defines a stats status effect that holds multipliers for max health, stamina and eitr, where 1
 * means unchanged. It appends an optional extra line to the tooltip.
 */

namespace FroggyMod.Patches
{
    // Set bonus status effect: carries max-stat multipliers and appends an extra tooltip line.
    public class SE_FroggySet : SE_Stats
    {
        public float m_maxHealthMult = 1f;
        public float m_maxStaminaMult = 1f;
        public float m_maxEitrMult = 1f;
        public string m_extraTooltip = "";

        public override string GetTooltipString()
        {
            string s = base.GetTooltipString();
            if (!string.IsNullOrEmpty(m_extraTooltip))
                s = s + (s.EndsWith("\n") ? "" : "\n") + m_extraTooltip;
            return s;
        }
    }
}
