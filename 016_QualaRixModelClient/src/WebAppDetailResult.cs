/*
 * Client-side type that inherits all of WebAppDetail without adding members.
 */
using System.Web;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

using QualaRix.Common;
using QualaRix.Model.Server;

namespace QualaRix.Model.Client
{
    public class WebAppDetailResult : WebAppDetail
    {
    }
}
