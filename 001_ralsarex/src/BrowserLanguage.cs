/*
 * Names two browser languages numbered from one, so a default of zero matches neither.
 */
namespace ralsarex {
    public enum BrowserLanguage: int {
        Chinese = 1, English = 2
    }
}
