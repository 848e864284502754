// Stand-in for Acr.UserDialogs: there is no screen here. Each alert or action sheet stays open
// (Aperti) until the user answers it with Rispondi, from the phone stand-in or a test; the
// loading text is kept while shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }

    public class Dialogo
    {
        public string Titolo { get; set; }
        public string Messaggio { get; set; }
        public string[] Pulsanti { get; set; }
        internal TaskCompletionSource<string> Risposta { get; } = new TaskCompletionSource<string>();
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public class UserDialogsImplementation : IUserDialogs
    {
        readonly List<Dialogo> aperti = new List<Dialogo>();
        public event Action<string> Evento;

        public string Caricamento { get; private set; }
        public IReadOnlyList<Dialogo> Aperti { get { lock (aperti) return aperti.ToList(); } }

        /// <summary>Opens a dialog; the answer is the button the user presses.</summary>
        public Task<string> Apri(string titolo, string messaggio, params string[] pulsanti)
        {
            var d = new Dialogo { Titolo = titolo, Messaggio = messaggio, Pulsanti = pulsanti.Where(p => p != null).ToArray() };
            lock (aperti) aperti.Add(d);
            return d.Risposta.Task;
        }

        /// <summary>Answers the newest open dialog that has this button, as the one on top; false when none has it.</summary>
        public bool Rispondi(string pulsante)
        {
            Dialogo d;
            lock (aperti)
            {
                d = aperti.LastOrDefault(a => a.Pulsanti.Contains(pulsante));
                if (d == null)
                    return false;
                aperti.Remove(d);
            }
            d.Risposta.SetResult(pulsante);
            return true;
        }

        /// <summary>The device is switched off: every dialog closes unanswered (its task is cancelled).</summary>
        public void Spegni()
        {
            lock (aperti)
            {
                aperti.ForEach(d => d.Risposta.TrySetCanceled());
                aperti.Clear();
            }
            Caricamento = null;
        }

        public void Alert(string message, string title = null, string okText = null) => Apri(title, message, okText ?? "OK");

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            => Apri(title, message, okText ?? "OK");

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
            => Apri(null, title, new[] { destructive }.Concat(buttons ?? new string[0]).Concat(new[] { cancel }).ToArray());

        public void ShowLoading(string title = null, MaskType? maskType = null) { Caricamento = title ?? ""; Evento?.Invoke("Caricamento mostrato: " + title); }
        public void HideLoading() { Caricamento = null; Evento?.Invoke("Caricamento nascosto"); }
    }

    public static class UserDialogs
    {
        public static UserDialogsImplementation Instance { get; } = new UserDialogsImplementation();
    }
}
