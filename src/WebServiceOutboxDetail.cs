/*
 * Holds one recipient row of a queued message, linked to its parent by WebServiceOutboxId.
 */
using SMSPanel.Common.Enums;

namespace SMSPanel.WebServiceQueue
{
    public class WebServiceOutboxDetail
    {
        public int SenderRoute { get; set; }
        public int WebServiceOutboxId { get; set; }
        public long Id { get; set; }
        public string Mobile { get; set; }
        public string Message { get; set; }
    }
}
