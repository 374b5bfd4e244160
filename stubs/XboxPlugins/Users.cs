// Plain stand-in of the Xbox users plug-in: one local user, the machine's user, is signed in at Create.
using System.Collections.Generic;

namespace Users
{
    public class User
    {
        public readonly int Id;

        internal User(int id)
        {
            Id = id;
        }
    }

    public static class UsersManager
    {
        // Whether Create signs the local user in; a test sets it false to have no one signed in.
        internal static bool SignInOnCreate = true;

        public static List<User> Users { get; private set; } = new List<User>();

        public static bool IsSomeoneSignedIn
        {
            get { return Users.Count > 0; }
        }

        public static void Create(int flags)
        {
            Users = new List<User>();
            if (SignInOnCreate)
                Users.Add(new User(1));
        }
    }
}
