// Stand-in for UnityEngine.UI's Slider (Unity is not on this machine): a value kept between minValue and maxValue.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float _minValue;
        [SerializeField] float _maxValue = 1f;
        [SerializeField] float _value;
        [SerializeField] SliderEvent _onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set { _minValue = value; Set(_value, false); }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; Set(_value, false); }
        }

        // Setting it clamps and sends onValueChanged when it changes.
        public float value
        {
            get { return _value; }
            set { Set(value, true); }
        }

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged ?? (_onValueChanged = new SliderEvent()); }
            set { _onValueChanged = value; }
        }

        void Set(float input, bool sendCallback)
        {
            float clamped = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
            if (_value == clamped)
            {
                return;
            }
            _value = clamped;
            if (sendCallback)
            {
                onValueChanged.Invoke(clamped);
            }
        }
    }
}
