/*
 * Settings type that adds nothing to CSettings beyond a public empty constructor.
 */
using libfuncs;

namespace ralsarex
{
    public class CSharpBrowserSettings : CSettings
    {
        public CSharpBrowserSettings()
        { }
    }
}
