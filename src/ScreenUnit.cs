namespace Blendgine.Core
{
    /// <summary>
    /// A length already multiplied by Screen.Scale when it is made.
    /// </summary>
    public struct ScreenUnit
    {
        /// <summary>
        /// A float becomes scaled on conversion. With Scale 2, assigning 10 stores 20.
        /// </summary>
        public static implicit operator ScreenUnit(float value)
        {
            return new ScreenUnit(value);
        }

        /// <summary>
        /// Converting back does not divide by Scale, so a round trip of 10 gives 20 at Scale 2.
        /// </summary>
        public static implicit operator float(ScreenUnit value)
        {
            return value.Value;
        }

        public static explicit operator int(ScreenUnit value)
        {
            // The cast truncates toward zero, so 12.7 becomes 12.
            return (int)value.Value;
        }

        public float Value;

        public ScreenUnit(float value)
        {
            Value = Screen.Scale * value;
        }

        /// <summary>
        /// Prints Value with the current culture, like the other floats of the dumps.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
