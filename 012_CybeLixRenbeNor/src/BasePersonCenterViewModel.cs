/*
 * Gives Caliburn.Micro screens a shared path geometry and visibility value. Each setter raises a
 * property-change notice only when the new value differs from the stored one, so bound views are
 * not refreshed for unchanged values.
 */
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;

namespace CybeLix.RenbeNor;

public abstract class BasePersonCenterViewModel:Screen,IHavePathData
{
    private Geometry pathData;
    private Visibility canVisiblity;
    
    public Geometry PathData
    {
        get=>pathData;
        set
        {
            if (Equals(pathData, value))
            {
                return;
            }

            pathData = value;
            NotifyOfPropertyChange(nameof(PathData));
        }
    }
   
    public Visibility CanVisiblity
    {
        get => canVisiblity;
        set
        {
            if (canVisiblity == value) return;
            canVisiblity = value;
            NotifyOfPropertyChange();
        }
    }
}
