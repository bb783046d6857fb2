/*
 * Holds a unit status: base parameters, element and enchant assist and resist values, and integer
 * bonuses keyed by BattleBonus. Add sums another status into this one field by field.
 */
namespace SRPG
{
	using System.Collections.Generic;
	using System.Reflection;

	public class BaseStatus
	{
		public StatusParam param = new StatusParam();
		public ElementParam element_assist = new ElementParam();
		public ElementParam element_resist = new ElementParam();
		public EnchantParam enchant_assist = new EnchantParam();
		public EnchantParam enchant_resist = new EnchantParam();
		public Dictionary<BattleBonus, int> bonus = new Dictionary<BattleBonus, int>();

		public BaseStatus()
		{
		}

		public BaseStatus(BaseStatus src)
		{
			this.Add(src);
		}

		/// <summary>
		/// A bonus with no entry reads as 0, since TryGetValue leaves value at its default.
		/// </summary>
		public int this[BattleBonus type]
		{
			get
			{
				int value;
				this.bonus.TryGetValue(type, out value);
				return value;
			}
		}

		public void Add(BaseStatus other)
		{
			AddFields(this.param, other.param);
			AddFields(this.element_assist, other.element_assist);
			AddFields(this.element_resist, other.element_resist);
			AddFields(this.enchant_assist, other.enchant_assist);
			AddFields(this.enchant_resist, other.enchant_resist);
			foreach (KeyValuePair<BattleBonus, int> pair in other.bonus)
			{
				// Goes through the indexer, so a key new to this dictionary starts from 0.
				this.bonus[pair.Key] = this[pair.Key] + pair.Value;
			}
		}

		/// <summary>
		/// Adds each public field of src into the same field of dst. src must be of dst's type.
		/// Each field must hold an OInt, an OShort or a boxed int, or the cast fails.
		/// </summary>
		private static void AddFields(object dst, object src)
		{
			foreach (FieldInfo field in dst.GetType().GetFields())
			{
				object a = field.GetValue(dst);
				object b = field.GetValue(src);
				if (a is OInt)
				{
					field.SetValue(dst, (OInt)((OInt)a + (OInt)b));
				}
				else if (a is OShort)
				{
					field.SetValue(dst, (OShort)((OShort)a + (OShort)b));
				}
				else
				{
					field.SetValue(dst, (int)a + (int)b);
				}
			}
		}
	}
}
