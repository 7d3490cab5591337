/*
 * Declares a callback type that takes two strings, named info and error, and returns nothing.
 */
namespace QualaRix.Service.TaskCenter {
    public delegate void OnCmdExitHandler(string info, string error);
}
