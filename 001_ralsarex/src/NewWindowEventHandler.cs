/*
 * Callback type for new-window events, receiving the sender and the event arguments.
 */
namespace ralsarex {
    public delegate void NewWindowEventHandler(object sender, NewWindowEventArgs e);
}
