/*
 * Stores Firebase tokens locally and synchronizes them through the shared base class. Inserting
 * first deletes every stored token, so the new one replaces any earlier ones.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.DAL.Web.Firebase;
using EvlaTec.Core.Database.DAL.Firebase;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Firebase;

namespace EvlaTec.Core.BLL
{
    public class FirebaseDataBLL : SynchronizableContentBLL<FirebaseTokenEntity>
    {
        public FirebaseDataBLL() : base(new FirebaseDatabaseDAL(), new FirebaseDataWebDAL())
        {
        }

        public override void Insert(FirebaseTokenEntity entity)
        {
            DatabaseDal.DeleteAll();
            base.Insert(entity);
        }
    }
}
