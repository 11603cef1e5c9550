using System;
using System.Net;

namespace Obretor.Net.Tools.SDK.Core
{
	public static class NetUtils
	{
		/// <summary>
		/// Builds a proxy that sends the current user's default credentials to the system proxy.
		/// </summary>
		public static WebProxy GetDefaultProxy()
		{
			WebProxy proxy = new WebProxy();
			proxy.Credentials = CredentialCache.DefaultCredentials;

			try
			{
				// If the system proxy cannot be read, the Address is left null and requests made
				// through this proxy go direct.
				proxy.Address = WebProxy.GetDefaultProxy().Address;
			}
			catch
			{
				proxy.Address = null;
			}

			return proxy;
		}


        public static bool CheckUriToFileExistence(string fileUri, ICredentials credentials, WebProxy proxy)
        {
            Exception tempEx = null;
            // Default timeout of 5000 milliseconds; any exception is discarded.
            return CheckUriToFileExistence(fileUri, credentials, proxy, 5000, ref tempEx);
        }

        public static bool CheckUriToFileExistence(string fileUri, ICredentials credentials, WebProxy proxy, int Timeout)
        {
            Exception tempEx = null;
            return CheckUriToFileExistence(fileUri, credentials, proxy, Timeout, ref tempEx);
        }

        /// <summary>
        /// Returns true only for HTTP 200 after a HEAD request or FTP FileStatus after a size
        /// request; any other scheme returns false without trying. Failures are reported through
        /// raisedEx rather than thrown, but a malformed fileUri still throws from the Uri
        /// constructor.
        /// </summary>
        public static bool CheckUriToFileExistence(string fileUri, ICredentials credentials, WebProxy proxy, int timeout, ref Exception raisedEx)
        {
            raisedEx = null;
            Uri uri = new Uri(fileUri);

            bool result = false;

            // The scheme is matched lowercase, so "HTTP" and "Http" both take the HTTP branch.
            switch (uri.Scheme.Trim().ToLower())
            {
                case "http":
                case "https":
                    #region HTTP/HTTPS Handling
                    //Crear objeto request HTTP
                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(fileUri);

                    // When no credentials are passed, the request falls back to the current user's
                    // default credentials.
                    httpRequest.Credentials = credentials;

                    //Comprobar si estamos obteniendo credenciales en modo por defecto
                    if (httpRequest.Credentials == null)
                        httpRequest.UseDefaultCredentials = credentials == null;

                    //Configurar proxy
                    httpRequest.Proxy = proxy;
                    httpRequest.Timeout = timeout;
                    // HEAD asks only for headers, so the file body is never downloaded.
                    httpRequest.Method = @"HEAD";

                    try
                    {
                        //Obtener respuesta del servidor HTTP
                        using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                        {
                            //Obtener resultado de la comprobación
                            result = httpResponse.StatusCode == HttpStatusCode.OK;
                        }

                    }
                    catch (Exception ex)
                    {
                        //Asignar la excepción raiseada durante la comprobación a la variable RaisedEx para su uso
                        //posterior desde el método llamador
                        raisedEx = ex;
                        result = false;
                    }
                    #endregion
                    break;

                case "ftp":
                    #region FTP Handling
                    //Crear objeto request FTP
                    FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(fileUri);

                    // Default credentials are not assigned to the FTP request, so without explicit
                    // credentials the request's own default login is used.
                    if (credentials != null && !object.ReferenceEquals(credentials, CredentialCache.DefaultCredentials))
                        ftpRequest.Credentials = credentials;

                    //Configurar proxy sólo si no es HTTP
                    ftpRequest.Proxy = proxy != null && proxy.Address != null && string.Compare(proxy.Address.Scheme, "http", true) != 0 ? proxy : null;
                    ftpRequest.Timeout = timeout;
                    ftpRequest.Method = WebRequestMethods.Ftp.GetFileSize;

                    try
                    {
                        //Obtener respuesta del servidor FTP
                        using (FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse())
                        {
                            //Obtener resultado de la comprobación
                            result = ftpResponse.StatusCode == FtpStatusCode.FileStatus;
                        }

                    }
                    catch (Exception ex)
                    {
                        //Asignar la excepción raiseada durante la comprobación a la variable RaisedEx para su uso
                        //posterior desde el método llamador
                        raisedEx = ex;
                        result = false;
                    }
                    #endregion
                    break;
            }

            return result;
        }
	}
}
