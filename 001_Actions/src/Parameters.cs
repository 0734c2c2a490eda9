/*
 * AbilityParam adds an icon, a name and a dimension to a Cell. AbilityStat keeps a serialized
 * baseValue and lazily builds its value cell: it scales scalingSource through scaling when a
 * source is set, and otherwise uses a fixed cell holding baseValue. ComposeValue and
 * ComposeNextValue use reflection to find the field of impl that holds this stat, then format its
 * value for the current level or its gain at the next level.
 */
using MsgPack.Serialization;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

[Serializable]
public class AbilityParam<T> : Cell<T>, FormattableItem
{
    public string iconId { get; set; }

    public virtual string name { get { return "unnamed"; } }
    public virtual string dimension { get { return string.Empty; } }
}

[Serializable]
public class AbilityStat : AbilityParam<float>
{
    [MessagePackMember(1)]
    public float baseValue;
    [NonSerialized]
    public ICell<float> scalingSource = null;
    [JsonIgnore]
    private ICell<float> value_;

    public AbilityStat()
    {
    }

    public AbilityStat(float value)
    {
        baseValue = value;
    }

    public AbilityStat(params float[] value)
    {
        // An empty argument list leaves baseValue unchanged, which is 0 for a new stat.
        if (value.Length > 0)
        {
            baseValue = value[0];
        }
    }

    public override string ToString()
    {
        return System.Math.Round(value, 1).ToString();
    }

    [JsonIgnore]
    public virtual Func<float, float> scaling { get { return i => i * baseValue; } }

    public void Set(params float[] value)
    {
        if (value.Length > 0)
        {
            baseValue = value[0];
        }
    }

    public virtual float value { get { return valueCell.value; } }

    public virtual ICell<float> valueCell
    {
        get
        {
            // The cell is built on the first read and cached. Later changes through Set, baseValue
            // or scalingSource take effect only after Reset.
            if (value_ == null)
            {
                if (scalingSource != null)
                {
                    value_ = scalingSource.Select(val => scaling(val)).Materialize();
                }
                else
                {
                    value_ = new StaticCell<float>(baseValue);
                }
            }
            return value_;
        }
    }

    public void Reset()
    {
        value_ = null;
    }

    public virtual string ComposeValue<T>(CardContainerBase info, T impl)
    {
        var type = impl.GetType();
        var temp = this;
        Logger.Say(temp.GetType().Name);
        // The match is by type name, checked against the declared field type or the runtime type
        // of the field's value. If two fields share this stat's type, the first one returned by
        // GetFields is used.
        var fieldOfInterest = type.GetFields().FirstOrDefault(fieldInfo =>
        {
            var o = fieldInfo.GetValue(impl);
            return fieldInfo.FieldType.Name == temp.GetType().Name ||
                   (o != null && o.GetType().Name == temp.GetType().Name);
        });
        return Utils.ComposeAttrString(fieldOfInterest, info.GetParamLevel(this, info.state.level.value));
    }

    public virtual string ComposeNextValue<T>(CardContainerBase info, T impl)
    {
        var type = impl.GetType();
        // Here the match is by reference to this exact instance.
        var fieldOfInterest = type.GetFields().FirstOrDefault(fieldInfo => fieldInfo.GetValue(impl) == this);
        var nextVal = info.GetParamLevel(this, info.state.level.value + 1);
        var thisVal = info.GetParamLevel(this, info.state.level.value);
        var diff = nextVal - thisVal;
        // Only a gain is shown: 12 at the next level against 10 now gives "+" followed by the
        // formatted 2, while zero or negative differences give an empty string.
        return diff > 0 ? "+" + Utils.ComposeAttrString(fieldOfInterest, diff) : string.Empty;
    }
}
