// Stands in for Plugin.Fingerprint: the biometric prompt, answered by the phone or a test through FingerprintDevice.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config);
    }

    public class AuthenticationRequestConfiguration(string title, string reason)
    {
        public string Title { get; } = title;
        public string Reason { get; } = reason;
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; init; }
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        static Func<object> activityResolver;

        public static IFingerprint Current { get; } = new Sensor();

        public static void SetCurrentActivityResolver(Func<object> resolver) => activityResolver = resolver;

        class Sensor : IFingerprint
        {
            public Task<bool> IsAvailableAsync() => Task.FromResult(FingerprintDevice.Available);

            public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
            {
                if (!FingerprintDevice.Available) return new FingerprintAuthenticationResult();
                FingerprintDevice.Pending?.Answer(false);
                var prompt = new FingerprintDevice.Prompt(config.Title, config.Reason);
                FingerprintDevice.Show(prompt);
                return new FingerprintAuthenticationResult { Authenticated = await prompt.Result };
            }
        }
    }

    /// <summary>Device side: the phone's fingerprint sensor.</summary>
    public static class FingerprintDevice
    {
        /// <summary>Whether the phone has an enrolled sensor (IsAvailableAsync).</summary>
        public static bool Available = true;

        /// <summary>The prompt now on screen, or null.</summary>
        public static Prompt Pending { get; private set; }

        /// <summary>Raised when a prompt appears or is answered.</summary>
        public static event Action Changed;

        internal static void Show(Prompt prompt)
        {
            Pending = prompt;
            Changed?.Invoke();
        }

        public class Prompt(string title, string reason)
        {
            readonly TaskCompletionSource<bool> answer = new(TaskCreationOptions.RunContinuationsAsynchronously);
            public string Title { get; } = title;
            public string Reason { get; } = reason;
            internal Task<bool> Result => answer.Task;

            /// <summary>The user touches the sensor: true for a recognised finger, false for a wrong one or cancel.</summary>
            public void Answer(bool recognised)
            {
                if (Pending == this) Show(null);
                answer.TrySetResult(recognised);
            }
        }
    }
}
