/*
 * Holds a playback rate that moves in powers of two, plus a short Chinese label for bound views.
 * Add and Cut step Index up or down and set Speed to 2^Index, while Normal resets both to 1x. Each
 * of them then rebuilds SpeedDes. Setting Speed also re-raises CanAdd and CanCut so that buttons
 * bound to them refresh.
 */
using Caliburn.Micro;
using System;

namespace CybeLix.RenbeNor
{
    public class PlaySpeed : PropertyChangedBase
    {
        public int Index = 0;

        public bool CanAdd
        {
            get
            {
                return Speed < 16;
            }
        }

        public bool CanCut
        {
            get
            {
                return Speed > 0;
            }
        }

        double speed = 1;

        public double Speed
        {
            get { return speed; }
            set
            {

                if (speed == value)
                {
                    return;
                }
                speed = value;
                NotifyOfPropertyChange(nameof(CanAdd));
                NotifyOfPropertyChange(nameof(CanCut));
                NotifyOfPropertyChange(nameof(Speed));
            }
        }

        string speedDes;

        public string SpeedDes
        {
            get { return speedDes; }
            set
            {

                if (speedDes == value)
                {
                    return;
                }
                speedDes = value;
                NotifyOfPropertyChange(nameof(SpeedDes));
            }
        }

        public void Add()
        {
            Index++;
            // Index 3 gives Speed 8 and the label 快放x8; after four Adds Speed is 16 and CanAdd
            // turns false.
            Speed = Math.Pow(2, Index);

            GetSpeedDes();


        }

        public void Cut()
        {
            Index--;
            Speed = Math.Pow(2, Index);
            GetSpeedDes();

        }

        public void Normal()
        {
            Index = 0;
            Speed = 1;
            GetSpeedDes();

        }

        void GetSpeedDes()
        {
            if (Speed > 1)
            {
                SpeedDes = $"快放x{(int)Speed}";
            }
            else if (Speed < 1)
            {
                // Below 1x the label shows the divisor: Index -2 gives Speed 0.25, so 1/0.25 = 4
                // and the text reads 慢放x4.
                SpeedDes = $"慢放x{(int)(1 / Speed)}";
            }
            else
            {
                SpeedDes ="";
            }

        }
    }
}
