<%@ WebHandler Language="C#" Class="Default" %>

using System.IO;
using System.Web;
using WebPage;

public class Default : IHttpHandler {

	public void ProcessRequest( HttpContext context ) {
		string	xml = File.ReadAllText( context.Server.MapPath( "LoadBalance.xml" ) );
		string	url = new LoadBalance().Rotator( xml );
		context.Response.Write( Redirect.PassThrough( url , context.Request ) );
	} // ProcessRequest()

	public bool IsReusable {
		get { return true; }
	} // IsReusable

} // Default
