/*
 * Produces pseudo-random integers from four rotating xorshift state words, replacing the generator
 * behind Random's integer methods. Next advances the state, and the ranged overloads reduce its
 * output.
 */
using System;

namespace Ignition
{
    public class Xorshift : Random
    {
        private int w;
        private int x;
        private int y;
        private int z;
        public Xorshift() : this((int)DateTime.Now.Ticks) { }
        public Xorshift(int seed)
        {
            w = seed;
            x = seed << 16 + seed >> 16;
            y = w + y;
            z = x ^ y;
        }
        public override int Next()
        {
            var t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            return w = w ^ (w >> 19) ^ (t ^ (t >> 8));
        }
        public override int Next(int minValue, int maxValue)
        {
            // The unsigned shift clears the sign bit before the modulo. For example, Next() = -2
            // becomes 2147483647, and with a range of 10 that gives 7 + minValue. If maxValue
            // equals minValue, the modulo divides by zero.
            return (int)((uint)Next() >> 1) % (maxValue - minValue) + minValue;
        }
        public override int Next(int maxValue)
        {
            return Next(0, maxValue);
        }
    }
}
