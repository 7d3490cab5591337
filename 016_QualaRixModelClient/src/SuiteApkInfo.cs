/*
 * Client-side type that inherits everything from ServerSuiteApkInfo and adds no members of its
 * own.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Linq.Expressions;
using System.Runtime.Serialization.Json;
using System.Web;
using QualaRix.Model.Server;
using QualaRix.Common.Tools;

namespace QualaRix.Model.Client
{
    public class SuiteApkInfo:ServerSuiteApkInfo
    {
    }
}
