/*
 * Reports whether the physical disks are idle by averaging the total "% Idle Time" counter over
 * one-second samples. The result is cached and measured again only after a minute has passed since
 * the last measurement. Each measurement blocks the caller for about SampleLimiter seconds.
 */
using System;
using System.Diagnostics;

namespace BRILARIA.Librarian
{
    class Idler
    {

        int _sampleLimiter;
        bool _currentSample;
        DateTime _lastSample;
        double _idleThreshold;

        public Idler(int SampleLimiter = 10, double Threshold = 60.0) 
        {
            _sampleLimiter = SampleLimiter;
            _idleThreshold = Threshold;
        }

        public bool QueryDisk() 
        {
            // _lastSample starts at DateTime.MinValue, so the first call always measures.
            if (_lastSample.Add(new TimeSpan(0, 1, 0)) < DateTime.Now) 
            {
                double samples = 0;
                using (PerformanceCounter pc = new PerformanceCounter("PhysicalDisk", "% Idle Time", "_Total"))
                {
                    // a rate counter's first reading is always zero, so it only starts the first
                    // interval and each sample is read a second later
                    pc.NextValue();
                    for (int i = 0; i < _sampleLimiter; i++) 
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                        samples += pc.NextValue();
                    }
                }

                // With the defaults, ten samples summing to 550 average 55, which is below 60, so
                // the disk counts as busy.
                if (samples / _sampleLimiter < _idleThreshold) 
                {
                    _currentSample = false;
                }
                else 
                {
                    _currentSample = true;
                }
                _lastSample = DateTime.Now;
            }
            return _currentSample;
        }
    }
}
