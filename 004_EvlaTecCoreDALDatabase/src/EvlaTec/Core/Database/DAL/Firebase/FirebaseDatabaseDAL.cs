/*
 * Stores FirebaseTokenEntity records through the inherited web-API-bounded base class and adds no
 * behavior of its own.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Firebase;
using EvlaTec.Core.Interfaces.Core;

namespace EvlaTec.Core.Database.DAL.Firebase
{
    public class FirebaseDatabaseDAL : WebApiBoundedDatabaseDAL<FirebaseTokenEntity>
    {
        public FirebaseDatabaseDAL()
        {

        }
    }
}
