// Stand-in for Plugin.Permissions: each permission's status is device state. A request asks the
// user, whose answer (Risposta) the phone stand-in or a test sets; a denied permission stays
// denied until it is set again, as on a phone.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission { }
    public class CameraPermission : BasePermission { }
    public class StoragePermission : BasePermission { }
    public class LocationPermission : BasePermission { }

    public class PermissionsImplementation
    {
        public Dictionary<Type, PermissionStatus> Stato { get; } = new Dictionary<Type, PermissionStatus>();
        public PermissionStatus Risposta { get; set; } = PermissionStatus.Denied;
        public event Action ImpostazioniAperte;

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission
            => Task.FromResult(Stato.TryGetValue(typeof(T), out var s) ? s : PermissionStatus.Unknown);

        public async Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission
        {
            if (await CheckPermissionStatusAsync<T>() == PermissionStatus.Unknown)
                Stato[typeof(T)] = Risposta;
            return Stato[typeof(T)];
        }

        public bool OpenAppSettings() { ImpostazioniAperte?.Invoke(); return true; }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }
}
