/*
 * Holds one queued outbound message: who sent it, its text, language, page and batch counts,
 * status, route and source IP.
 */
using SMSPanel.Common.Enums;

namespace SMSPanel.WebServiceQueue
{
    public class WebServiceOutbox
    {
        public SMSRoutes SenderRoute { get; set; }
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Sender { get; set; }
        public string Message { get; set; }
        public int Language { get; set; }
        public int PageCount { get; set; }
        public WebServiceOutboxStatus Status { get; set; }
        public string Ip { get; set; }
        public int BatchCount { get; set; }
        /// <summary>
        /// Nullable, so it can be left unset as well as true or false.
        /// </summary>
        public bool? IsOTPSmart { get; set; }
    }
}
