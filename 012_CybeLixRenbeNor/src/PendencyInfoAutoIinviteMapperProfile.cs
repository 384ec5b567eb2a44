/*
 * AutoMapper profile that maps a TIM friend-add pendency record onto UserProfileRequestEntity,
 * renaming fields one by one. The add time is not copied directly: GetDateTime turns it into text.
 */
using AutoMapper;

namespace CybeLix.RenbeNor;

public class PendencyInfoAutoIinviteMapperProfile : Profile
{
    public PendencyInfoAutoIinviteMapperProfile()
    {
        CreateMap<TIM.FriendAddPendencyInfo, UserProfileRequestEntity>()
            .ForMember(d => d.InfoType, opt => opt.MapFrom(s => s.InfoType))
            .ForMember(d => d.RemarkName, opt => opt.MapFrom(s => s.InfoNickName))
            .ForMember(d => d.Idenitifer, opt => opt.MapFrom(s => s.InfoIdenitifer))
            .ForMember(d => d.AddWording, opt => opt.MapFrom(s => s.InfoAddWording))
            .ForMember(d => d.AddSource, opt => opt.MapFrom(s => s.InfoAddSource))
            .ForMember(d => d.AddTime, opt => opt.MapFrom(s => GetDateTime(s.InfoAddTime)))
            ;
    }


    /// <summary>
    /// Converts the timestamp through DateTimeCore, then keeps it only if it is later than seven
    /// days before DateTime.Now. Example: a time 3 days ago becomes a two-digit-year string such as
    /// yy-MM-dd HH:mm:ss, while a time 8 days ago returns the fixed string below.
    /// </summary>
    public string GetDateTime(long conv_Active_Time)
    {
        var datetime=DateTimeCore.GetDateTimeByTimeStamp(conv_Active_Time);
        // The comparison is strict, so a time exactly seven days back counts as too old.
        if (DateTime.Now.AddDays(-7) < datetime)
        {
            return datetime.ToString("yy-MM-dd HH:mm:ss");
        }
        return "已过期";
        
    }
}
