/*
 * A serializable float contributed to a statistic. The setter changes the value for everything
 * holding this same instance.
 */
using System;
using UnityEngine;

namespace ElleLia.Core.Statistics.Data
{
    /// <summary>
    /// One value added to a statistic.
    /// </summary>
    [Serializable]
    public class StatisticModifier
    {
        [SerializeField]
        private float _value;

        public StatisticModifier(float p_value)
        {
            _value = p_value;
        }

        public float Value
        {
            get => _value;
            set => _value = value;
        }
    }
}
