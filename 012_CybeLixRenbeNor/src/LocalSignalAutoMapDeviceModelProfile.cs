/*
 * AutoMapper profile that converts local signal records into the models the rest of the app uses.
 * Members not configured here map by matching names. Members whose names differ are mapped
 * explicitly, the D-prefixed signal fields for example. Both DeviceModel maps ignore DeviceId and
 * fix CatheterRoomName to the same constant label.
 */
using System;
using AutoMapper;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor;

/// <summary>
/// 局域网设备数据显示
/// </summary>
public class LocalSignalAutoMapDeviceModelProfile : Profile
{
    public LocalSignalAutoMapDeviceModelProfile()
    {
        // DeviceType is ignored rather than taken from SignalType, so the result keeps the default
        // DeviceModel value.
        CreateMap<LocalSignalModel, DeviceModel>()
            .ForMember(d => d.DeviceType, opt => opt.Ignore())
            .ForMember(d => d.DeviceId, opt => opt.Ignore())
            .ForMember(d => d.Port, opt => opt.MapFrom(s => s.DPort))
            .ForMember(d => d.UserName, opt => opt.MapFrom(s => s.DUser))
            .ForMember(d => d.Channel, opt => opt.MapFrom(s => s.DCannel))
            .ForMember(d => d.Password, opt => opt.MapFrom(s => s.DPassword))
            .ForMember(d => d.CatheterRoomName, opt => opt.MapFrom(s => "本地信号"));


        CreateMap<LocalDeviceModel, DeviceModel>()
            .ForMember(d => d.DeviceName, opt => opt.MapFrom(s => s.Name))
            .ForMember(d => d.DeviceId, opt => opt.Ignore())
            .ForMember(d => d.IPAddress, opt => opt.MapFrom(s => s.IpAddress))
            .ForMember(d => d.CatheterRoomName, opt => opt.MapFrom(s => "本地信号"))
            // A local recorder is its own playback device.
            .AfterMap((s, d) => d.BackDevice = s.DeviceType == DeviceType.BackDevice ? d : null);



        // The Id is a new Guid on every map call, so mapping the same signal twice yields two
        // different Ids.
        CreateMap<LocalSignalModel, LocalDeviceModel>()
            .ForMember(d => d.Name, opt => opt.MapFrom(s => s.DeviceName))
            .ForMember(d => d.Id, opt => opt.MapFrom(s => Guid.NewGuid()))
            .ForMember(d => d.IpAddress, opt => opt.MapFrom(s => s.IPAddress))
            .ForMember(d => d.Port, opt => opt.MapFrom(s => s.DPort))
            .ForMember(d => d.UserName, opt => opt.MapFrom(s => s.DUser))
            .ForMember(d => d.Channel, opt => opt.MapFrom(s => s.DCannel))
            .ForMember(d => d.Password, opt => opt.MapFrom(s => s.DPassword))
            .ForMember(d => d.DeviceType, opt => opt.MapFrom(s => s.SignalType));
    }
}
