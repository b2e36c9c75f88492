/*
 * Tracks one survival stat that drains over time and, once empty, keeps reporting damage through a
 * listener callback. The owner calls Update each frame: while Value is above zero it drops by
 * Decreasing every Delay seconds, and at zero it invokes the Listen callback with Uid and Damage
 * every DelayDamage seconds. Increase, Decrease and Apply clamp changes into 0..Maximum, and
 * raises also pick the current alert step from the Alerts thresholds.
 */
using System;
using UnityEngine;

namespace Survival.Models
{
    [Serializable]
    public class Status
    {
        public int CurrentAlertStep;
        private float _nextTimeDecreasing;
        private float _nextTimeDamage;
        private readonly Settings _settings;
        private Action<string, int> _onDamage;

        public Status(Settings settings)
        {
            _settings = settings;
            // The first decrease waits until Time.time passes Delay; _nextTimeDamage starts at 0,
            // so damage begins with the first Update after Value reaches zero.
            _nextTimeDecreasing = _settings.Delay;
            Value = settings.Maximum;
        }

        public string Uid => _settings.Uid;

        public int Value { get; private set; }

        public int Maximum => _settings.Maximum;

        public void Listen(Action<string, int> onDamage)
        {
            _onDamage = onDamage;
        }

        public void Unlisten()
        {
            _onDamage = null;
        }

        public void Update()
        {
            if (Value > 0)
            {
                if (_nextTimeDecreasing < Time.time)
                {
                    Decrease(_settings.Decreasing);
                    _nextTimeDecreasing = Time.time + _settings.Delay;
                }
            }
            else
            {
                Value = 0;
                if (_nextTimeDamage < Time.time)
                {
                    _onDamage?.Invoke(Uid, _settings.Damage);
                    _nextTimeDamage = Time.time + _settings.DelayDamage;
                }
            }
        }

        public void SetValue(int value)
        {
            // Sets Value as given, with no clamping and no alert step update.
            Value = value;
        }

        public void Increase(int amount)
        {
            if (amount > 0)
            {
                Apply(amount);
            }
        }

        public void Apply(int amount)
        {
            // Example: Value 90, Maximum 100, amount 20 gives 100; only positive amounts recompute
            // CurrentAlertStep.
            Value = Mathf.Clamp(Value + amount, 0, _settings.Maximum);
            if (amount > 0)
                SetCurrentAlertStep();
        }

        /// <summary>
        /// Takes the first index whose threshold is below Value: with Alerts {75, 50, 25} and Value
        /// 60 the step is 1, and if none is below Value the step stays unchanged.
        /// </summary>
        private void SetCurrentAlertStep()
        {
            for (int i = 0; i < _settings.Alerts.Length; i++)
            {
                if (_settings.Alerts[i] < Value)
                {
                    CurrentAlertStep = i;
                    break;
                }
            }
        }

        public void Decrease(int amount)
        {
            if (amount > 0)
            {
                Apply(-amount);
            }
        }

        public float Normalized()
        {
            return (float) Value / _settings.Maximum;
        }

        public int MaxAlertStep()
        {
            return _settings.Alerts.Length - 1;
        }

        public Color CurrentColor()
        {
            return _settings.Gradient.Evaluate(Normalized());
        }

        public float CurrentAlertNormilized()
        {
            // Threshold of the current step divided by 100, e.g. 50 gives 0.5.
            return _settings.Alerts[CurrentAlertStep] / 100f;
        }

        [Serializable]
        public class Settings
        {
            public string Uid;
            public int Maximum;
            public int Decreasing;
            public float Delay;
            public int Damage;
            public float DelayDamage;
            public Gradient Gradient;
            public int[] Alerts;
        }
    }
}
