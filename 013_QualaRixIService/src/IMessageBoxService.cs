/*
 * Contract for user messages: Show, where isAutoClose defaults to true, a loading indicator
 * started and stopped by separate calls, and two dialogs titled 提示 by default. ShowDialog passes
 * its DialogResult to an optional callback, while Dialog returns it.
 */
using System;
using QualaRix.Model.Client;

namespace QualaRix.IService
{
    public interface IMessageBoxService
    {
        void Show(string message, bool isAutoClose = true);

        void StartLoading();

        void StopLoading();

        void ShowDialog(string text, string title = "提示", Action<DialogResult> callBackAction = null, DialogType dialogType = DialogType.Sure);

        DialogResult Dialog(string text, string title = "提示", DialogType dialogType = DialogType.Sure);
    }
}
