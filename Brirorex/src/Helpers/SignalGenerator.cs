/*
 * Periodic test signal over the time since the generator was made: a sine A·sin(2πft), or a
 * sawtooth that rises from -A to +A once a period.
 */
using System;
using System.Diagnostics;

namespace Brirorex.Helpers
{
    public class SignalGenerator
    {
        public enum Waveform { Sine, Sawtooth }

        public float Amplitude { get; set; }
        public float Frequency { get; set; }

        private readonly Waveform waveform;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public SignalGenerator(Waveform waveform)
        {
            this.waveform = waveform;
        }

        public float GetValue()
        {
            double cycles = stopwatch.Elapsed.TotalSeconds * Frequency;
            switch (waveform)
            {
                case Waveform.Sawtooth:
                    return (float)(Amplitude * (2 * (cycles - Math.Floor(cycles)) - 1));
                default:
                    return (float)(Amplitude * Math.Sin(2 * Math.PI * cycles));
            }
        }
    }
}
