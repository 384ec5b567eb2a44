/*
 * Configures AutoMapper to turn the SDK's UserProfile into the bindable UserProfileInfoEntity.
 * Each explicit member rule pairs a prefixed source field with a destination property, and the
 * gender and add-permission values are cast to int. GetIsDiagnose separately reads a flag from a
 * list of custom profile strings.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using TIM;

namespace CybeLix.RenbeNor
{
    public class TIMUserProfileAutoMapperProfile : Profile
    {
        public TIMUserProfileAutoMapperProfile()
        {
            // Explicit rules are needed because the source names carry a User_Profile_ prefix that
            // AutoMapper's name matching would not link to the destination names.
            CreateMap<UserProfile, UserProfileInfoEntity>().ForMember(d => d.Idenitifer,
                    opt => opt.MapFrom(s => s.User_Profile_Identifier))
                .ForMember(d => d.NickName,
                    opt => opt.MapFrom(s => s.User_Profile_Nick_Name))
                .ForMember(d => d.FaceUrl,
                    opt => opt.MapFrom(s => s.User_Profile_Face_Url))
                .ForMember(d => d.ProfileGender,
                    opt => opt.MapFrom(s => (int)s.User_Profile_Gender))
                .ForMember(d => d.Signature,
                    opt => opt.MapFrom(s => s.User_Profile_Self_Signature))
                .ForMember(d => d.Permission,
                    opt => opt.MapFrom(s => (int)s.User_Profile_Add_Permission))
                .ForMember(d => d.Location,
                    opt => opt.MapFrom(s => s.User_Profile_Location))
                .ForMember(d => d.Language,
                    opt => opt.MapFrom(s => s.User_Profile_Language))
                .ForMember(d => d.Birthday,
                    opt => opt.MapFrom(s => s.User_Profile_Birthday))
                .ForMember(d => d.Level,
                    opt => opt.MapFrom(s => s.User_Profile_Level))
                .ForMember(d => d.Role,
                    opt => opt.MapFrom(s => s.User_Profile_Role));
        }

        /// <summary>
        /// Returns true only when an entry keyed "Tag_Profile_Custom_Diagnose" has the value
        /// exactly "1". A null list, a missing key or any other value gives false, and when the key
        /// repeats, the first matching entry decides.
        /// </summary>
        public bool GetIsDiagnose(List<UserProfileCustemStringInfo> list)
        {
            if (list != null)
            {
                if (list.Any(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Diagnose"))
                {
                    return list.FirstOrDefault(t => t.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Diagnose").User_Profile_Custom_String_Info_Value == "1";
                }
            }

            return false;
        }
    }
}
