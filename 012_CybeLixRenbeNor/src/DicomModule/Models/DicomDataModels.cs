/*
 * Defines the exam and image records that the DICOM view models bind to, plus a static provider
 * that fabricates sample data. An exam owns a list of images, initialised empty, and each image
 * repeats the patient and exam details so it can be shown on its own. The provider builds three
 * real-time images timed relative to the current clock and one exam per predefined patient entry,
 * each with three to five generated frames. Dates are computed from DateTime.Now on each call, so
 * repeated calls return fresh objects with shifting times, and the date-range filter works on a
 * newly generated list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CybeLix.RenbeNor.DicomModule.Models
{
    /// <summary>
    /// DICOM检查数据模型 (用于过往数据管理)
    /// </summary>
    public class DicomExamModel
    {
        /// <summary>
        /// 检查ID / StudyInstanceUID
        /// </summary>
        public string? Id { get; set; }

        /// <summary>
        /// 患者姓名
        /// </summary>
        public string? PatientName { get; set; }

        /// <summary>
        /// 患者ID
        /// </summary>
        public string? PatientId { get; set; }

        /// <summary>
        /// 患者性别
        /// </summary>
        public string? PatientGender { get; set; }

        /// <summary>
        /// 检查日期
        /// </summary>
        public DateTime ExamDate { get; set; }

        /// <summary>
        /// 检查类型
        /// </summary>
        public string? ExamType { get; set; }

        /// <summary>
        /// 关联的影像列表
        /// </summary>
        public List<DicomImageModel> Images { get; set; } = new List<DicomImageModel>();
    }

    /// <summary>
    /// DICOM影像数据模型
    /// </summary>
    public class DicomImageModel
    {
        /// <summary>
        /// 图像唯一标识
        /// </summary>
        public string? Id { get; set; }

        /// <summary>
        /// 检查实例UID (StudyInstanceUid)
        /// </summary>
        public string? StudyInstanceUid { get; set; }

        /// <summary>
        /// 序列实例UID (SeriesInstanceUid)
        /// </summary>
        public string? SeriesInstanceUid { get; set; }

        /// <summary>
        /// 序列号 (SeriesNumber)
        /// </summary>
        public string? SeriesNumber { get; set; }

        /// <summary>
        /// 患者姓名
        /// </summary>
        public string? PatientName { get; set; }

        /// <summary>
        /// 患者ID
        /// </summary>
        public string? PatientId { get; set; }

        /// <summary>
        /// 患者性别
        /// </summary>
        public string? PatientGender { get; set; }

        /// <summary>
        /// 检查时间
        /// </summary>
        public DateTime ExamTime { get; set; }

        /// <summary>
        /// 缩略图路径(本地或相对远程地址)
        /// </summary>
        public string? ThumbnailPath { get; set; }

        /// <summary>
        /// DICOM影像文件路径
        /// </summary>
        public string? ImagePath { get; set; }

        /// <summary>
        /// 影像描述
        /// </summary>
        public string? Description { get; set; }

        /// <summary>
        /// 所属检查类型
        /// </summary>
        public string? ExamType { get; set; }
    }

    /// <summary>
    /// 测试数据提供类
    /// </summary>
    public static class DicomTestDataProvider
    {
        // 预先定义的20个人员姓名、病历号、性别
        private static readonly List<(string name, string id, string gender, string examType, string description)> PredefinedPatients = new()
        {
            ("王军", "P20261023", "男", "血管造影", "右侧股动脉穿刺造影术"),
            ("张凤英", "P20261024", "女", "CT", "肺部高分辨率CT平扫"),
            ("周志强", "P20261025", "男", "MRI", "腰椎间盘MRI平扫"),
            ("李桂兰", "P20261026", "女", "X光", "左膝关节正侧位X线"),
            ("孙建华", "P20261027", "男", "超声", "颈动态血管及椎动脉彩超"),
            ("吴静", "P20261028", "女", "血管造影", "腹主动脉及下肢动脉造影"),
            ("郑阳", "P20261029", "男", "CT", "腹部及盆腔增强CT"),
            ("韩丽华", "P20261030", "女", "MRI", "膝关节MRI检查"),
            ("赵金山", "P20261031", "男", "X光", "骨盆正位X光片"),
            ("马小明", "P20261032", "男", "超声", "肝胆胰脾肾彩超"),
            ("徐淑华", "P20261033", "女", "血管造影", "冠状动脉及左心室造影"),
            ("唐国庆", "P20261034", "男", "CT", "头颅CT平扫"),
            ("袁莉", "P20261035", "女", "MRI", "乳腺增强MRI检查"),
            ("戴伟", "P20261036", "男", "X光", "颈椎正侧斜位X光"),
            ("姜洋", "P20261037", "男", "CT", "胸部平扫及三维重建"),
            ("曹玉珍", "P20261038", "女", "超声", "心脏及各大血管彩色多普勒"),
            ("陆飞", "P20261039", "男", "MRI", "腹部核磁共振平扫"),
            ("丁美玲", "P20261040", "女", "X光", "双足正侧位及负重位"),
            ("薛晨", "P20261041", "男", "血管造影", "脑血管造影术(DSA)"),
            ("沈志豪", "P20261042", "男", "CT", "头颈部CTA(血管成像)")
        };

        /// <summary>
        /// 获取实时诊室数据 (3 张)
        /// </summary>
        public static List<DicomImageModel> GetRealtimeImages()
        {
            // Returns three new images on every call, stamped 30, 15 and 5 minutes before the
            // call, with relative resource paths for both image fields.
            return new List<DicomImageModel>
            {
                new DicomImageModel
                {
                    // These ids are fixed literals, so every call yields the same three ids.
                    Id = "RT001",
                    PatientName = "陈建国",
                    PatientId = "P20260101",
                    PatientGender = "男",
                    ExamTime = DateTime.Now.AddMinutes(-30),
                    ThumbnailPath = "/Resources/DicomPlaceholder.png",
                    ImagePath = "/Resources/DicomPlaceholder.png",
                    Description = "胸椎正侧位(X光)",
                    ExamType = "X光"
                },
                new DicomImageModel
                {
                    Id = "RT002",
                    PatientName = "林秀珍",
                    PatientId = "P20260102",
                    PatientGender = "女",
                    ExamTime = DateTime.Now.AddMinutes(-15),
                    ThumbnailPath = "/Resources/DicomPlaceholder.png",
                    ImagePath = "/Resources/DicomPlaceholder.png",
                    Description = "冠状动脉造影(CAG)",
                    ExamType = "血管造影"
                },
                new DicomImageModel
                {
                    Id = "RT003",
                    PatientName = "刘大明",
                    PatientId = "P20260103",
                    PatientGender = "男",
                    ExamTime = DateTime.Now.AddMinutes(-5),
                    ThumbnailPath = "/Resources/DicomPlaceholder.png",
                    ImagePath = "/Resources/DicomPlaceholder.png",
                    Description = "头颅MRI平扫(磁共振)",
                    ExamType = "MRI"
                }
            };
        }

        /// <summary>
        /// 获取过往检查数据 (每个患者 1 次检查，包含 3-5 帧图像)
        /// </summary>
        public static List<DicomExamModel> GetHistoryExams()
        {
            var exams = new List<DicomExamModel>();

            // One exam is generated per predefined entry, twenty in all, in the table's order.
            for (int p = 0; p < PredefinedPatients.Count; p++)
            {
                var patient = PredefinedPatients[p];
                // Example: p = 0 gives yesterday at midnight, p = 1 three days ago, and p = 19
                // thirty-nine days ago.
                var examDate = DateTime.Now.Date.AddDays(-(p * 2 + 1)); // 每隔两天一次检查

                // The id pads the one-based index to four digits, so p = 0 becomes EX0001 and p =
                // 19 becomes EX0020.
                var exam = new DicomExamModel
                {
                    Id = $"EX{(p + 1):D4}",
                    PatientName = patient.name,
                    PatientId = patient.id,
                    PatientGender = patient.gender,
                    ExamDate = examDate,
                    ExamType = patient.examType,
                    Images = GenerateExamImagesForPatient(p, patient.name, patient.id, patient.gender, examDate, patient.examType, patient.description)
                };

                exams.Add(exam);
            }

            return exams;
        }

        /// <summary>
        /// 按日期范围筛选检查
        /// </summary>
        public static List<DicomExamModel> GetHistoryExamsByDateRange(DateTime startDate, DateTime endDate)
        {
            // The exams are regenerated for each query rather than read from a stored list.
            var allExams = GetHistoryExams();
            // Both bounds are inclusive and truncated to midnight, matching the midnight ExamDate
            // values; a range from yesterday to today returns only EX0001.
            return allExams.Where(e => e.ExamDate >= startDate.Date && e.ExamDate <= endDate.Date).ToList();
        }

        private static List<DicomImageModel> GenerateExamImagesForPatient(int index, string name, string id, string gender, DateTime examDate, string examType, string description)
        {
            var list = new List<DicomImageModel>();
            // 每个检查包含 3-5 张图片
            var frameCount = 3 + (index % 3);

            // The frame count cycles with the index: index 0 gives 3 frames, 1 gives 4, 2 gives 5,
            // and 3 returns to 3.
            for (int f = 1; f <= frameCount; f++)
            {
                // Example: index 2, frame 5 gets id EX0003_IMG005 and an exam time of 9:00 plus 75
                // minutes, that is 10:15 on the exam date.
                list.Add(new DicomImageModel
                {
                    Id = $"EX{(index + 1):D4}_IMG{f:D3}",
                    PatientName = name,
                    PatientId = id,
                    PatientGender = gender,
                    ExamTime = examDate.AddHours(9).AddMinutes(15 * f), // 同一台检查间隔15分钟
                    ThumbnailPath = "/Resources/DicomPlaceholder.png",
                    ImagePath = "/Resources/DicomPlaceholder.png",
                    Description = $"{description} - 帧 {f}",
                    ExamType = examType
                });
            }

            return list;
        }
    }
}
