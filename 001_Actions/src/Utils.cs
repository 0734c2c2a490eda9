using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// General helpers, most of them callable both as Utils.X(a) and as a.X().
/// </summary>
public static class Utils
{
	public static readonly CultureInfo cultureInfo = CultureInfo.InvariantCulture;

	// ---------- collections ----------

	public static void AddIfNotContains<T>(this List<T> list, T item)
	{
		if (!list.Contains(item))
			list.Add(item);
	}

	public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
	{
		foreach (var item in source.ToList())
			action(item);
	}

	public static void ForeachWithIndices<T>(this IEnumerable<T> source, Action<T, int> action)
	{
		var i = 0;
		foreach (var item in source.ToList())
			action(item, i++);
	}

	public static IEnumerable<T> Lift<T>(this T item)
	{
		return new[] { item };
	}

	public static IEnumerable<T> Some<T>(this IEnumerable<T> source)
	{
		return source;
	}

	/// <summary>
	/// The index of the first element that passes the filter, or -1.
	/// </summary>
	public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> filter)
	{
		var i = 0;
		foreach (var item in source)
		{
			if (filter(item))
				return i;
			i++;
		}
		return -1;
	}

	public static bool ContainsAny<T>(this IEnumerable<T> source, Func<T, bool> filter)
	{
		return source.Any(filter);
	}

	public static bool ContainsAny<T>(this IEnumerable<T> source, params T[] items)
	{
		return source.Any(items.Contains);
	}

	/// <summary>
	/// Removes every element that passes the filter.
	/// </summary>
	public static void Remove<T>(this ICollection<T> collection, Func<T, bool> filter)
	{
		foreach (var item in collection.Where(filter).ToList())
			collection.Remove(item);
	}

	/// <summary>
	/// Cuts the list into parts of the given size; the last part holds what is left.
	/// </summary>
	public static List<List<T>> Split<T>(this List<T> list, int size)
	{
		var res = new List<List<T>>();
		for (var i = 0; i < list.Count; i += size)
			res.Add(list.GetRange(i, Math.Min(size, list.Count - i)));
		return res;
	}

	public static string FormatEach<T>(this IEnumerable<T> source, Func<T, string> format)
	{
		var sb = new StringBuilder();
		foreach (var item in source)
			sb.Append(format(item));
		return sb.ToString();
	}

	/// <summary>
	/// Removes the element at the index from the list and returns it: the next command of a
	/// queue, the next card of a deck. Only these element types, so Take(count) of LINQ keeps its
	/// meaning on other lists.
	/// </summary>
	public static BattleAction Take(this List<BattleAction> list, int index)
	{
		return TakeAt(list, index);
	}

	public static BaseAbility Take(this List<BaseAbility> list, int index)
	{
		return TakeAt(list, index);
	}

	static T TakeAt<T>(List<T> list, int index)
	{
		var item = list[index];
		list.RemoveAt(index);
		return item;
	}

	public static T FirstFilteredOrFirst<T>(this IEnumerable<T> source, Func<T, bool> filter)
	{
		var list = source.ToList();
		var found = list.FirstOrDefault(filter);
		return found != null ? found : list.FirstOrDefault();
	}

	public static IEnumerable<R> Zip<A, B, R>(IEnumerable<A> first, IEnumerable<B> second, Func<A, B, R> zip)
	{
		return Enumerable.Zip(first, second, zip);
	}

	/// <summary>
	/// The element whose id (field or property) is the given one, or the default.
	/// </summary>
	public static T GetElementById<T>(this IEnumerable<T> source, string id)
	{
		return source.FirstOrDefault(item => item != null && IdOf(item) == id);
	}

	static string IdOf(object item)
	{
		var type = item.GetType();
		var field = type.GetField("id");
		if (field != null)
			return field.GetValue(item) as string;
		var property = type.GetProperty("id");
		return property != null ? property.GetValue(item, null) as string : null;
	}

	/// <summary>
	/// The index of the list value nearest to the given one; the first of equally near ones.
	/// </summary>
	public static int FindClosestValueIndex(List<int> values, float value)
	{
		var best = -1;
		var bestDistance = float.MaxValue;
		for (var i = 0; i < values.Count; i++)
		{
			var distance = Math.Abs(values[i] - value);
			if (distance < bestDistance)
			{
				best = i;
				bestDistance = distance;
			}
		}
		return best;
	}

	/// <summary>
	/// The value of the highest level step reached; below the first step, the first value.
	/// </summary>
	public static int ValueByLevel(List<LevelValuePair> pairs, float level)
	{
		var sorted = pairs.OrderBy(p => p.level).ToList();
		var res = sorted.Count > 0 ? sorted[0].value : 0;
		foreach (var pair in sorted)
		{
			if (pair.level <= level)
				res = pair.value;
		}
		return res;
	}

	/// <summary>
	/// The values divided by the largest, so the largest becomes 1; all zero stays all zero.
	/// </summary>
	public static IEnumerable<float> NormalizeFloatRange(IEnumerable<float> values)
	{
		var list = values.ToList();
		var max = list.Count > 0 ? list.Max() : 0f;
		return list.Select(v => max > 0f ? v / max : 0f);
	}

	public static Cell<T> Wrap<T>(T val)
	{
		return new Cell<T>(val);
	}

	static readonly JsonSerializerSettings cloneSettings = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.All,
		Converters = new List<JsonConverter> { new DictionaryWithSpecialEnumKeyConverter() },
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore
	};

	/// <summary>
	/// A deep copy made through JSON with full type names, so a derived object stays of its own
	/// type. Every member is written, defaults included: left out, a member at its type's default
	/// (a quest's mode Any) would come back as its field initializer (Random).
	/// </summary>
	public static T Clone<T>(this T obj)
	{
		return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj, cloneSettings), cloneSettings);
	}

	public static T DeepCopy<T>(T obj)
	{
		return Clone(obj);
	}

	public class CaseInsensitiveComparer : IEqualityComparer<string>
	{
		public bool Equals(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		public int GetHashCode(string s)
		{
			return s == null ? 0 : s.ToLowerInvariant().GetHashCode();
		}
	}

	// ---------- numbers ----------

	public static int Clamp(this int value, int min, int max)
	{
		return value < min ? min : (value > max ? max : value);
	}

	public static float Clamp(this float value, float min, float max)
	{
		return value < min ? min : (value > max ? max : value);
	}

	public static int RoundToInt(this float value)
	{
		return Mathf.RoundToInt(value);
	}

	public static float EaseElasticOut(float t)
	{
		if (t <= 0f)
			return 0f;
		if (t >= 1f)
			return 1f;
		return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
	}

	/// <summary>
	/// Short form of a count: 950, 12.5K, 3.2M.
	/// </summary>
	public static string GetNumberRepresentation(this double value)
	{
		var abs = Math.Abs(value);
		if (abs >= 1000000)
			return (value / 1000000).ToString("0.#", cultureInfo) + "M";
		if (abs >= 10000)
			return (value / 1000).ToString("0.#", cultureInfo) + "K";
		return Math.Round(value).ToString(cultureInfo);
	}

	public static string GetNumberRepresentation(this float value)
	{
		return GetNumberRepresentation((double) value);
	}

	public static string GetNumberRepresentation(this int value)
	{
		return GetNumberRepresentation((double) value);
	}

	public static string CountFormat(int count)
	{
		return GetNumberRepresentation(count);
	}

	/// <summary>
	/// Whole numbers without decimals, others with one.
	/// </summary>
	public static object FormatGameNumber(float value)
	{
		return Math.Abs(value - Mathf.Round(value)) < 0.05f
			? Mathf.RoundToInt(value).ToString(cultureInfo)
			: value.ToString("0.0", cultureInfo);
	}

	public static double TotalSecondsSince1970(DateTime date)
	{
		return (date - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
	}

	/// <summary>
	/// Deterministic on every platform (string.GetHashCode is not), for checks against the server.
	/// </summary>
	public static int SimpleHash(string s)
	{
		var hash = 17;
		foreach (var c in s)
			hash = unchecked(hash * 31 + c);
		return hash;
	}

	public static long SimpleHash(List<long> values)
	{
		long hash = 17;
		foreach (var v in values)
			hash = unchecked(hash * 31 + v);
		return hash;
	}

	public static string GetGUID()
	{
		return Guid.NewGuid().ToString();
	}

	// ---------- time ----------

	/// <summary>
	/// Two largest units: 2d 5h, 3h 12m, 04:07; negative spans count as zero.
	/// </summary>
	public static string FormatDateTime(this TimeSpan span)
	{
		if (span < TimeSpan.Zero)
			span = TimeSpan.Zero;
		if (span.Days > 0)
			return string.Format("{0}d {1}h", span.Days, span.Hours);
		if (span.Hours > 0)
			return string.Format("{0}h {1}m", span.Hours, span.Minutes);
		return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
	}

	public static string FormatDateTimeSimple(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
			span = TimeSpan.Zero;
		return string.Format("{0:00}:{1:00}:{2:00}", (int) span.TotalHours, span.Minutes, span.Seconds);
	}

	/// <summary>
	/// Only the largest unit: 2d, 5h, 12m, 40s.
	/// </summary>
	public static string FormatDateVeryShort(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
			span = TimeSpan.Zero;
		if (span.Days > 0)
			return span.Days + "d";
		if (span.Hours > 0)
			return span.Hours + "h";
		if (span.Minutes > 0)
			return span.Minutes + "m";
		return span.Seconds + "s";
	}

	// ---------- texts ----------

	public static string SetStringFontSize(string text, int size)
	{
		return string.Format("<size={0}>{1}</size>", size, text);
	}

	/// <summary>
	/// Formats one field value for display: percent fields as percents, time fields in seconds,
	/// integral ones whole, the rest with one decimal.
	/// </summary>
	public static string ComposeAttrString(FieldInfo field, float value)
	{
		if (field != null && field.IsDefined(typeof(IsPercentValue), true))
			return Math.Round(value * 100f).ToString(cultureInfo) + "%";
		if (field != null && field.IsDefined(typeof(Integral), true))
			return Mathf.RoundToInt(value).ToString(cultureInfo);
		var text = Math.Round(value, 1).ToString(cultureInfo);
		if (field != null && field.IsDefined(typeof(IsTime), true))
			return text + "s";
		return text;
	}

	/// <summary>
	/// Fills a description: {0} is the value and {1} the multiplier given, and {name} is the
	/// public field or property of that name of the source, formatted by ComposeAttrString.
	/// </summary>
	public static string ComposeDescription(this string description, object source, float value = 0f, float multiplier = 1f)
	{
		if (string.IsNullOrEmpty(description))
			return string.Empty;
		var sb = new StringBuilder();
		var i = 0;
		while (i < description.Length)
		{
			var open = description.IndexOf('{', i);
			var close = open < 0 ? -1 : description.IndexOf('}', open);
			if (close < 0)
			{
				sb.Append(description, i, description.Length - i);
				break;
			}
			sb.Append(description, i, open - i);
			var key = description.Substring(open + 1, close - open - 1);
			sb.Append(Placeholder(key, source, value, multiplier) ?? description.Substring(open, close - open + 1));
			i = close + 1;
		}
		return sb.ToString();
	}

	static string Placeholder(string key, object source, float value, float multiplier)
	{
		if (key == "0")
			return Math.Round(value, 1).ToString(cultureInfo);
		if (key == "1")
			return Math.Round(multiplier, 1).ToString(cultureInfo);
		if (source == null)
			return null;
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
		var field = source.GetType().GetField(key, flags);
		object raw;
		if (field != null)
			raw = field.GetValue(source);
		else
		{
			var property = source.GetType().GetProperty(key, flags);
			if (property == null)
				return null;
			raw = property.GetValue(source, null);
		}
		float number;
		if (!TryNumber(raw, out number))
			return raw == null ? string.Empty : raw.ToString();
		return ComposeAttrString(field, number * multiplier);
	}

	static bool TryNumber(object raw, out float number)
	{
		number = 0f;
		if (raw is AbilityStat)
			raw = ((AbilityStat) raw).value;
		else if (raw is ICell<float>)
			raw = ((ICell<float>) raw).value;
		else if (raw is ICell<int>)
			raw = ((ICell<int>) raw).value;
		if (raw is float || raw is int || raw is double || raw is long)
		{
			number = Convert.ToSingle(raw, cultureInfo);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fills {0}, {1}... of the description with the numbers, in short number form.
	/// </summary>
	public static string CustomDiscription<T>(this string description, IEnumerable<T> values)
	{
		return string.Format(description, values.Select(v => (object) GetNumberRepresentation(Convert.ToDouble(v, cultureInfo))).ToArray());
	}

	public static string CustomDiscription(this string description, params float[] values)
	{
		return description.CustomDiscription((IEnumerable<float>) values);
	}

	public static string GetComplexityColor(Difficulty difficulty)
	{
		switch (difficulty)
		{
			case Difficulty.Easy:
				return "#7ed321ff";
			case Difficulty.Hard:
				return "#e8412cff";
			default:
				return "#f5c623ff";
		}
	}

	public static string GetLocalizedRole(MonsterInformation mi)
	{
		return Localization.GetLocale("role." + mi.role.ToString().ToLower(), LocalizationDataType.ui);
	}

	public static string GetLocalizedRole(Unit unit)
	{
		return GetLocalizedRole(unit.mi);
	}

	// ---------- game ----------

	public static PrimalBody GetPrimalBody()
	{
		return GameController.instance.primalBody;
	}

	/// <summary>
	/// The region of each card colour: green the swamp, blue the icelands, red the rusty peaks,
	/// purple the pigeon town.
	/// </summary>
	public static RegionName ConvertCollorToLocation(this CollorType collor)
	{
		switch (collor)
		{
			case CollorType.Green:
				return RegionName.Swamp;
			case CollorType.Blue:
				return RegionName.Icelands;
			case CollorType.Red:
				return RegionName.Rusty_peaks;
			case CollorType.Purple:
				return RegionName.Pigeon_town;
			default:
				return RegionName.Any;
		}
	}

	/// <summary>
	/// How many enemies an ability with this target hits, out of the three slots.
	/// </summary>
	public static float GetTargetsCount(AbilityTarget target)
	{
		switch (target)
		{
			case AbilityTarget.All:
			case AbilityTarget.RandomMulty:
				return EnemyController.slotCount;
			case AbilityTarget.BackRow:
				return EnemyController.slotCount - 1;
			default:
				return 1f;
		}
	}

	public static void PlayIceBossSound(string sound)
	{
		SoundManager.PlayBattleSound(sound);
	}

	public static void PlayRustyBossSound(string sound)
	{
		SoundManager.PlayBattleSound(sound);
	}

	public static void PlaySwampBossSound(string sound)
	{
		SoundManager.PlayBattleSound(sound);
	}

	// ---------- transforms ----------

	public static void ResetTransform(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static void ResetTransform(this GameObject obj)
	{
		obj.transform.ResetTransform();
	}

	public static void ResetTransform(this Component component)
	{
		component.transform.ResetTransform();
	}

	public static void SetAnchoredPositionY(RectTransform rect, float y)
	{
		var pos = rect.anchoredPosition;
		pos.y = y;
		rect.anchoredPosition = pos;
	}

	// ---------- random ----------

	public static class Random
	{
		/// <summary>
		/// For draws that need no replay (UI variety, local rewards); seeded from the clock.
		/// </summary>
		public static RandomGenerator Global = new RandomGeneratorSilent(Environment.TickCount);
	}

	/// <summary>
	/// A seeded generator: the same seed gives the same draws on every platform, so a battle can be
	/// re-simulated. Its whole state is the seed and the position, both saved with the body. Each
	/// draw is written to the logger (if set) under the generator's name, and can be recorded
	/// between ReplayStart and ReplayStop.
	/// </summary>
	[Serializable]
	public class RandomGenerator
	{
		public int seed;
		public long state;
		public string name;

		[NonSerialized]
		[JsonIgnore]
		public BattleLogger logger;

		[NonSerialized]
		List<int> replay;

		[JsonConstructor]
		protected RandomGenerator()
		{
		}

		public RandomGenerator(int seed, string name)
		{
			this.seed = seed;
			this.name = name;
			state = seed;
		}

		/// <summary>
		/// The next draw, from 0 up to int.MaxValue.
		/// </summary>
		public int InternalSample()
		{
			return Sample(true);
		}

		int Sample(bool log)
		{
			var val = NextSample();
			if (replay != null)
				replay.Add(val);
			if (log)
				Log(val);
			return val;
		}

		protected virtual int NextSample()
		{
			// SplitMix64 step: well mixed even for seeds 0, 1, 2...
			state = unchecked(state + (long) 0x9E3779B97F4A7C15);
			var z = unchecked((ulong) state);
			z = unchecked((z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL);
			z = unchecked((z ^ (z >> 27)) * 0x94D049BB133111EBUL);
			z ^= z >> 31;
			return (int) (z >> 33);
		}

		protected virtual void Log(int val)
		{
			if (logger != null)
				logger.Log(name + " random " + val, true);
		}

		/// <summary>
		/// The seed this generator started from; a generator made with it draws the same sequence.
		/// </summary>
		public int GetSeed()
		{
			return seed;
		}

		/// <summary>
		/// From 0 up to, not including, 1.
		/// </summary>
		public float NextFloat()
		{
			return (float) (InternalSample() / 2147483648.0);
		}

		public bool Bool()
		{
			return InternalSample() % 2 == 0;
		}

		/// <summary>
		/// From min up to, not including, max; min when max is not above it.
		/// </summary>
		public int Range(int min, int max)
		{
			return Range(min, max, true);
		}

		public int Range(int min, int max, bool log)
		{
			if (max <= min)
				return min;
			return min + (int) (Sample(log) % (long) (max - min));
		}

		public float Range(float min, float max)
		{
			return min + NextFloat() * (max - min);
		}

		/// <summary>
		/// Starts recording the draws, dropping an earlier recording.
		/// </summary>
		public void ReplayStart()
		{
			replay = new List<int>();
		}

		/// <summary>
		/// Stops recording and returns the draws made since ReplayStart.
		/// </summary>
		public int[] ReplayStop()
		{
			var res = replay == null ? new int[0] : replay.ToArray();
			replay = null;
			return res;
		}
	}

	/// <summary>
	/// Gives the recorded draws again, in order, and after them goes on from its own seed.
	/// </summary>
	[Serializable]
	public class RandomGeneratorFromSave : RandomGenerator
	{
		public int[] saved;
		public int position;

		public RandomGeneratorFromSave(int seed, int[] saved, string name) : base(seed, name)
		{
			this.saved = saved;
		}

		protected override int NextSample()
		{
			if (saved != null && position < saved.Length)
				return saved[position++];
			return base.NextSample();
		}
	}

	/// <summary>
	/// A generator that never logs its draws.
	/// </summary>
	[Serializable]
	public class RandomGeneratorSilent : RandomGenerator
	{
		public RandomGeneratorSilent(int seed) : base(seed, "silent")
		{
		}

		protected override void Log(int val)
		{
		}
	}

	/// <summary>
	/// With log false the draw is left out of the battle log.
	/// </summary>
	public static T RandomElement<T>(this IEnumerable<T> source, RandomGenerator random = null, bool log = true)
	{
		var list = source as IList<T> ?? source.ToList();
		if (list.Count == 0)
			return default(T);
		return list[(random ?? Random.Global).Range(0, list.Count, log)];
	}

	/// <summary>
	/// count different elements (all of them if there are fewer), in random order.
	/// </summary>
	public static List<T> RandomElements<T>(IEnumerable<T> source, RandomGenerator random, int count)
	{
		var pool = source.ToList();
		var res = new List<T>();
		while (res.Count < count && pool.Count > 0)
		{
			var i = random.Range(0, pool.Count);
			res.Add(pool[i]);
			pool.RemoveAt(i);
		}
		return res;
	}

	/// <summary>
	/// count different indices below range.
	/// </summary>
	public static List<int> RandomNonoverlappedIndices(int count, int range, RandomGenerator random)
	{
		return RandomElements(Enumerable.Range(0, range), random, count);
	}

	/// <summary>
	/// An index drawn with chances proportional to the weights; -1 for no positive weight.
	/// </summary>
	public static int GetRandomIndexFromWeghts(this List<float> weights, RandomGenerator random)
	{
		var total = weights.Where(w => w > 0f).Sum();
		if (total <= 0f)
			return -1;
		var roll = random.Range(0f, total);
		for (var i = 0; i < weights.Count; i++)
		{
			if (weights[i] <= 0f)
				continue;
			if (roll < weights[i])
				return i;
			roll -= weights[i];
		}
		return weights.FindLastIndex(w => w > 0f);
	}

	public static T WeightedRandomElement<T>(this IEnumerable<T> source, Func<T, float> weight, RandomGenerator random)
	{
		var list = source.ToList();
		var index = list.Select(weight).ToList().GetRandomIndexFromWeghts(random);
		return index < 0 ? default(T) : list[index];
	}

	/// <summary>
	/// The elements in random order (Fisher-Yates).
	/// </summary>
	public static List<T> Shuffle<T>(this IEnumerable<T> source, RandomGenerator random)
	{
		var list = source.ToList();
		for (var i = list.Count - 1; i > 0; i--)
		{
			var j = random.Range(0, i + 1);
			var t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
		return list;
	}

	public static CollorType GetRandomCollor(RandomGenerator random)
	{
		return (CollorType) random.Range(0, 4);
	}
}
