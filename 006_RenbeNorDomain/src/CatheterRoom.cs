namespace RenbeNor.Domain {
    /// <summary>
    /// 登录导管室
    /// </summary>
    public class CatheterRoom
    {
        /// <summary>
        /// 导管室Id
        /// </summary>
        public int? CatheterRoomId { get; set; }
        /// <summary>
        /// 导管室名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 医院Id
        /// </summary>
        public int? HospitalId { get; set; }
        /// <summary>
        /// 医院名称
        /// </summary>
        public string HospitalName { get; set; }
        /// <summary>
        /// 科室Id
        /// </summary>
        public int? DisciplineId { get; set; }
        /// <summary>
        /// 科室名称
        /// </summary>
        public string DisciplineName { get; set; }
        /// <summary>
        /// 导管室位置
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 状态(1：启用，0：禁用)
        /// </summary>
        public int? Status { get; set; }
        /// <summary>
        /// 图片自动放大请求会诊时间
        /// </summary>
        public int? ImageAutoZoomTime { get; set; }
        /// <summary>
        /// 语音自动接听时间
        /// </summary>
        public int? VoiceAutoAcceptTime { get; set; }
        /// <summary>
        /// 省Id
        /// </summary>
        public int? ProvinceId { get; set; }
        /// <summary>
        /// 省名称
        /// </summary>
        public string ProvinceName { get; set; }
        /// <summary>
        /// 市Id
        /// </summary>
        public int? CityId { get; set; }
        /// <summary>
        /// 导管室主管理员Id
        /// </summary>
        public int? UserId { get; set; }
        /// <summary>
        /// Sort has no documented meaning; nulls need handling when ordering.
        /// </summary>
        public int? Sort { get; set; }
        /// <summary>
        /// 主管理员昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 主管理人员手机号
        /// </summary>
        public string UserPhone { get; set; }
        /// <summary>
        /// 市名称
        /// </summary>
        public string CityName { get; set; }
        /// <summary>
        /// 区县id
        /// </summary>
        public int CountyId { get; set; }
        /// <summary>
        /// 区县名称
        /// </summary>
        public string CountyName { get; set; }
        /// <summary>
        /// 是否自动入会
        /// </summary>
        public bool AutoCustomer { get; set; }
    }
}
