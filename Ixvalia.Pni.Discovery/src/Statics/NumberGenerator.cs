/*
 * Hands out sequential ids that start from a random point and wrap from the maximum back to the
 * minimum. The increment runs under a lock, so concurrent NextId calls never get the same value
 * until the range wraps.
 */
using System;

namespace Ixvalia.Pni.Discovery.Statics
{
    /// <summary>
    /// Thread-safe number generator
    /// </summary>
    public sealed class NumberGenerator
    {
        #region ~ Fields ~

        private readonly uint _Min;
        private readonly uint _Max;
        private uint _Salt;

        private readonly object _Root = new();

        #endregion

        #region ~ Constructors ~

        public NumberGenerator()
        {
            _Min = 0;
            _Max = 0x7FFFFFFE;
            _Salt = (uint)new Random().Next(300, 0x1FFFFFFF);
        }

        public NumberGenerator(uint min, uint max)
        {
            _Min = min;
            _Max = max;
            var delta = (max - min) / 16;
            // The starting point lies in the first sixteenth of the range. For min 1000 and max
            // 2600, delta is 100 and the start is 1000 to 1099, since Next's upper bound is
            // exclusive.
            _Salt = (uint)new Random().Next((int)min, (int)(min + delta));
        }

        #endregion

        /// <summary>
        /// Always returns a value between _Min and _Max.
        /// Upon (value = max) reset to min.
        /// Thread-safe.
        /// </summary>
        public uint NextId
        {
            get
            {
                lock (_Root)
                {
                    if (_Salt == _Max)
                        _Salt = _Min;
                    else
                        _Salt++;

                    return _Salt;
                }
            }
        }
    }
}
