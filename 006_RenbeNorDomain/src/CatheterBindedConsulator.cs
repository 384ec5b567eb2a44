/*
 * Plain data holder that pairs a catheter room with its consultation time, its in-consultation
 * flag and a list of specialist users. The nullable id, time and flag stay null when unset.
 */
using System;
using System.Collections.Generic;

namespace RenbeNor.Domain
{
    public class CatheterBindedConsulator
    {
        public int? CatheterRoomId { get; set; }

        public string CatheterRoomName { get; set; }

        public DateTime? ConsultationTime { get; set; }

        public bool? InConsultation { get; set; }

        public List<User> Specialist { get; set; }
    }
}
