// Stand-in for Firebase's Unity SDK (app, Auth, Analytics, Messaging) and for the tasks it returns: a call
// finishes before it returns and ContinueWith runs the continuation at once on the caller's thread (the
// SDK's own task library also ran it where the task finished), so the game's continuations run on the
// engine's thread. Auth signs in whoever holds a Facebook token; analytics and messaging record nothing.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Firebase
{
    public class FirebaseTask
    {
        public AggregateException Exception { get; protected set; }

        public bool IsCompleted
        {
            get { return true; }
        }

        public bool IsFaulted
        {
            get { return Exception != null; }
        }

        public bool IsCanceled
        {
            get { return false; }
        }

        public void ContinueWith(Action<FirebaseTask> continuation)
        {
            continuation(this);
        }

        internal static FirebaseTask Run(Action work)
        {
            var task = new FirebaseTask();
            try
            {
                work();
            }
            catch (Exception e)
            {
                task.Exception = new AggregateException(e);
            }
            return task;
        }
    }

    public class FirebaseTask<T> : FirebaseTask
    {
        T result;

        public T Result
        {
            get
            {
                if (IsFaulted)
                {
                    throw Exception;
                }
                return result;
            }
        }

        public void ContinueWith(Action<FirebaseTask<T>> continuation)
        {
            continuation(this);
        }

        internal static FirebaseTask<T> Run(Func<T> work)
        {
            var task = new FirebaseTask<T>();
            try
            {
                task.result = work();
            }
            catch (Exception e)
            {
                task.Exception = new AggregateException(e);
            }
            return task;
        }
    }

    public class FirebaseApp : IDisposable
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public void Dispose()
        {
        }
    }

    public class InitializationException : Exception
    {
    }
}

namespace Firebase.Auth
{
    public class Credential
    {
        internal readonly string token;

        internal Credential(string token)
        {
            this.token = token;
        }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential(accessToken);
        }
    }

    public class FirebaseUser
    {
        internal FirebaseUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        // The same Facebook token always gives the same user id.
        public FirebaseTask<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            return FirebaseTask<FirebaseUser>.Run(() =>
            {
                if (string.IsNullOrEmpty(credential.token))
                {
                    throw new ArgumentException("The credential holds no access token.");
                }
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.token));
                return new FirebaseUser(Convert.ToHexString(hash).Substring(0, 28));
            });
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
        }

        public Parameter(string name, long value)
        {
        }
    }

    public static class FirebaseAnalytics
    {
        public static void SetUserId(string id)
        {
        }

        public static void SetUserProperty(string name, string property)
        {
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}
