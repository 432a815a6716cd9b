/*
 * Contract for user dialogs: alerts, confirmations and text input. The callback overloads come in
 * two forms. Those taking only okClicked get no callback for cancel. Those taking Action<bool> or
 * Action<bool, string> are told which button was chosen. The Async methods return the same
 * outcomes as tasks, and InputAsync wraps the choice and text in a PromptResponse. IsShown is a
 * settable flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace Calnetro.Core.CommonBusiness
{
    public interface ICalnetroPrompt
    {
        bool IsShown { get; set; }

        void Confirm (string message, Action okClicked, string title = null, string okButton = "OK", string cancelButton = "Cancel");

        void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel");

        void Alert(string message, Action done = null, string title = "", string okButton = "OK");
		
        void Input(string message, Action<string> okClicked, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel");
		
		void Input(string message, Action<bool, string> answer, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel");


        Task AlertAsync(string message, string title = "", string okButton = "OK");

        Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");

        Task<PromptResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel");
    }
}
