/*
 * AutoMapper profile mapping TIM.FriendProfile to UserProfileInfoEntity. Plain friend fields are
 * copied across, and the nested user profile's nickname, face URL and signature are flattened onto
 * the target. Authentication, star, diagnose, weight and hospital come from key/value custom
 * string lists. The helpers below find one fixed key in those lists and fall back to a default
 * when it is missing.
 */
using AutoMapper;

namespace CybeLix.RenbeNor;

public class TIMFriendAutoMapperProfile : Profile
{
    public TIMFriendAutoMapperProfile()
    {
        CreateMap<TIM.FriendProfile, UserProfileInfoEntity>()
            .ForMember(d => d.AddSource, opt => opt.MapFrom(s => s.Friend_Profile_Add_Source))
            .ForMember(d => d.AddTime, opt => opt.MapFrom(s => s.Friend_Profile_Add_Time))
            .ForMember(d => d.AddWording, opt => opt.MapFrom(s => s.Friend_Profile_Add_Wording))
            .ForMember(d => d.Idenitifer, opt => opt.MapFrom(s => s.Friend_Profile_Identifier))
            .ForMember(d => d.RemarkName, opt => opt.MapFrom(s => s.Friend_Profile_Remark))
            .ForMember(d => d.NickName, opt => opt.MapFrom(s => s.Friend_Profile_User_Profile.User_Profile_Nick_Name))
            .ForMember(d => d.FaceUrl, opt => opt.MapFrom(s => s.Friend_Profile_User_Profile.User_Profile_Face_Url))
            .ForMember(d => d.Signature, opt => opt.MapFrom(s => s.Friend_Profile_User_Profile.User_Profile_Self_Signature))
            .ForMember(d => d.IsAuthen, opt => opt.MapFrom(s => GetIsAuthen(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)))
            .ForMember(d => d.IsStar, opt => opt.MapFrom(s => GetIsStar(s.Friend_Profile_Custom_String_Array)))
            .ForMember(d => d.IsDiagnose, opt => opt.MapFrom(s => GetIsDiagnose(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)))
            .ForMember(d => d.Weight, opt => opt.MapFrom(s => GetWeight(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)))
            .ForMember(d => d.Hospital, opt => opt.MapFrom(s => GetHospital(s.Friend_Profile_User_Profile.User_Profile_Custom_String_Array)));
    }


    /// <summary>
    /// Returns true only when the Tag_Profile_Custom_Authen entry's value is exactly "1". A value
    /// such as "true" or " 1" gives false, as does a null list or an absent key.
    /// </summary>
    public bool GetIsAuthen(List<TIM.UserProfileCustemStringInfo>? list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Authen"))
            {
                // FirstOrDefault picks the first matching entry, so later duplicates of the key
                // are ignored.
                return list!
                    .FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Authen")!
                    .User_Profile_Custom_String_Info_Value == "1";
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the friend-level custom list, not the user profile list, so the star flag belongs to
    /// this friendship rather than to the user. The "1" rule and the null and missing-key results
    /// match GetIsAuthen.
    /// </summary>
    public bool GetIsStar(List<TIM.FriendProfileCustemStringInfo>? list)
    {
        if (list != null)
        {
            if (list.Any(t => t.Friend_Profile_Custom_String_Info_Key == "Tag_SNS_Custom_Star"))
            {
                return list!
                    .FirstOrDefault(t => t.Friend_Profile_Custom_String_Info_Key == "Tag_SNS_Custom_Star")!.
                    Friend_Profile_Custom_String_Info_Value == "1";
            }
        }

        return false;
    }

    /// <summary>
    /// Defaults differ between the two empty cases. A null list gives false, but a non-null list
    /// without the diagnose key gives true: an empty list returns true.
    /// </summary>
    public bool GetIsDiagnose(List<TIM.UserProfileCustemStringInfo>? list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Diagnose"))
            {
                return list!
                    .FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Diagnose")!
                    .User_Profile_Custom_String_Info_Value == "1";
            }

            // Reached only when the list exists but holds no Tag_Profile_Custom_Diagnose entry.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Weight defaults to 1 when the list is null or lacks the key. Otherwise the stored text is
    /// parsed as a double.
    /// </summary>
    public double GetWeight(List<TIM.UserProfileCustemStringInfo>? list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Weight"))
            {
                return Convert.ToDouble(
                    list!
                    .FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Weight")!
                    .User_Profile_Custom_String_Info_Value);
            }
        }

        return 1;
    }

    /// <summary>
    /// Returns the Tag_Profile_Custom_Hospital value unchanged, or "" when the list is null or the
    /// key is missing. An entry whose value is null passes that null through.
    /// </summary>
    public string GetHospital(List<TIM.UserProfileCustemStringInfo>? list)
    {
        if (list != null)
        {
            if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Hospital"))
            {
                return  
                    list!
                    .FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Hospital")!
                    .User_Profile_Custom_String_Info_Value;
            }
        }

        return "";
    }
}
