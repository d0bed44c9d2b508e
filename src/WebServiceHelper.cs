/*
 * Writes web service call records to the database through a stored procedure, and finds the
 * calling client's IP address. Log opens its own connection on each call and sends all six values
 * as named parameters. GetClientIp looks at the WCF request context first, then the ASP.NET
 * request, and returns an empty string when neither gives an address.
 */
using SMSPanel.Common.Extensions;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web;

namespace SMSPanel.WebServiceQueue
{
    public static class WebServiceHelper
    {
        public static void Log(string username, string methodName, int duration, string ip,
            string description = null, Guid? globalUniqueId = null)
        {
            // A new connection is opened for each call and disposed at the end of the using block,
            // even when the procedure throws.
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["SmsPanelContext"].ConnectionString))
            {
                connection.Open();

                using (var command = new SqlCommand
                {
                    Connection = connection,
                    CommandType = CommandType.StoredProcedure,
                    CommandText = "dbo.uspWebServiceLog_Insert_New"
                })
                {
                    var usernameParameter = new SqlParameter { ParameterName = "username", Value = username };
                    var methodNameParameter = new SqlParameter { ParameterName = "methodName", Value = methodName };
                    var durationParameter = new SqlParameter { ParameterName = "duration", Value = duration };
                    // A null ip or description is sent as DBNull, so the procedure gets SQL NULL
                    // for it.
                    var ipParameter = new SqlParameter { ParameterName = "ip", Value = ip ?? (object)DBNull.Value };
                    // The type is set explicitly so the parameter stays uniqueidentifier even when
                    // no Guid is given. For example, a null globalUniqueId is sent as DBNull.
                    var globalUniqueIdParameter = new SqlParameter
                    {
                        ParameterName = "globalUniqueId",
                        Value = globalUniqueId.HasValue ? (object)globalUniqueId.Value : DBNull.Value,
                        SqlDbType = SqlDbType.UniqueIdentifier
                    };
                    var descriptionParameter = new SqlParameter { ParameterName = "description", Value = description ?? (object)DBNull.Value };

                    command.Parameters.Add(usernameParameter);
                    command.Parameters.Add(methodNameParameter);
                    command.Parameters.Add(durationParameter);
                    command.Parameters.Add(ipParameter);
                    command.Parameters.Add(globalUniqueIdParameter);
                    command.Parameters.Add(descriptionParameter);

                    // Nothing here catches errors, so a failure in the procedure reaches the
                    // caller.
                    command.ExecuteNonQuery();
                }
            }
        }

        public static string GetClientIp()
        {
            try
            {
                if (OperationContext.Current != null)
                    return (OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty)?.Address ?? string.Empty;

                if (HttpContext.Current != null)
                    return HttpContext.Current.Request.GetIp();

                return string.Empty;
            }
            catch
            {
                // Any failure while reading either context gives an empty string instead of an
                // exception.
                return string.Empty;
            }
        }
    }
}
