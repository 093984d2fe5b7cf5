/*
 * Holds a logged-in user's name, numeric ConstId and description; only Popis can change after
 * construction.
 */
namespace DopravaBaliky
{
    public class UserObject
    {
        public string UserName { get; private set; }
        public int ConstId { get; private set; }
        public string Popis { get; set; }

        public UserObject(string user, int id, string popis)
        {
            UserName = user;
            ConstId = id;
            Popis = popis;
        }
    }
}
