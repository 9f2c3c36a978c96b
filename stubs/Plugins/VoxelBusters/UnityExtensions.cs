// Stands in for VoxelBusters RuntimeSerialization's extensions for Unity's AnimationCurve and Keyframe: they write a curve by its keys and a key by its time, value and tangents.
using UnityEngine;

namespace VoxelBusters.RuntimeSerialization
{
    public class AnimationCurveRSExtensions : IRuntimeSerializableExtension
    {
        const string kKeys = "keys";

        public override object CreateInstance(RuntimeSerializationInfo _info)
        {
            return new AnimationCurve(_info.GetValue<Keyframe[]>(kKeys, true));
        }

        public override void WriteSerializationData(object _object, RuntimeSerializationInfo _info)
        {
            _info.AddValue(kKeys, ((AnimationCurve)_object).keys, true);
        }

        public override object ReadSerializationData(object _object, RuntimeSerializationInfo _info)
        {
            return _object;
        }
    }

    public class KeyframeRSExtensions : IRuntimeSerializableExtension
    {
        const string kTime = "time", kValue = "value", kInTangent = "inTangent", kOutTangent = "outTangent";

        public override object CreateInstance(RuntimeSerializationInfo _info)
        {
            return new Keyframe(_info.GetValue<float>(kTime, true), _info.GetValue<float>(kValue, true), _info.GetValue<float>(kInTangent, true), _info.GetValue<float>(kOutTangent, true));
        }

        public override void WriteSerializationData(object _object, RuntimeSerializationInfo _info)
        {
            Keyframe key = (Keyframe)_object;
            _info.AddValue(kTime, key.time, true);
            _info.AddValue(kValue, key.value, true);
            _info.AddValue(kInTangent, key.inTangent, true);
            _info.AddValue(kOutTangent, key.outTangent, true);
        }

        public override object ReadSerializationData(object _object, RuntimeSerializationInfo _info)
        {
            return _object;
        }
    }
}
