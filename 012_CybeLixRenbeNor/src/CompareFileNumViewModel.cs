/*
 * Keeps a 1-based "current of total" position for a list of compared files and raises change
 * notifications so bound views refresh. InitNum starts the counter, AddIndex and RemoveIndex
 * follow items being added or dropped, and IsFirst and IsLast tell callers whether stepping back
 * or forward is possible. A current value of 0 stands for an empty list, where both checks report
 * true.
 */
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    public class CompareFileNumViewModel : Screen
    {
        int totalNum;

        public int TotalNum
        {
            get { return totalNum; }
            set
            { if (totalNum == value)
                {
                    return;
                }
                totalNum = value;
                NotifyOfPropertyChange(nameof(TotalNum));
            }
        }
        int currentNum;

        public int CurrentNum
        {
            get { return currentNum; }
            set
            {
                if (currentNum==value)
                {
                    return;
                }
                currentNum = value;
                NotifyOfPropertyChange(nameof(CurrentNum));
            }
        }

        public CompareFileNumViewModel()
        {

        }

        internal void InitNum(int count)
        {
            TotalNum= count;
            CurrentNum=1;
        }

        internal bool IsFirst()
        {
          return  CurrentNum==1||CurrentNum==0;
        }

        internal bool IsLast()
        {
            return CurrentNum==TotalNum || CurrentNum==0;
        }

        internal void RemoveIndex()
        {

            if (CurrentNum>=1)
            {
                CurrentNum--;
            }

            if (TotalNum>=1)
            {
                TotalNum--;
            }

            // Removing at position 1 of 3 leaves current 0 and total 2, so current is pulled back
            // to 1; it stays 0 only once total reaches 0.
            if (CurrentNum==0 && TotalNum!=0)
            {
                CurrentNum=1;

            }
        }
        internal void AddIndex()
        {          
            TotalNum++;
        }
    }
}
