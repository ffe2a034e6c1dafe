using AppSpedCore.Interfaces.Entities;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Core
{
    public class BaseEntity : IBaseEntity
    {
        [PrimaryKey, AutoIncrement]
        public virtual int EvlaTecId { get; set; }

        /// <summary>
        /// Entities of the same runtime type are equal when their EvlaTecId values match; a
        /// subclass never equals its base type. Unsaved entities (id 0) equal only themselves.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result = ReferenceEquals(this, obj);
            if(obj != null && obj.GetType() == GetType() && !result)
            {
                var entity = (BaseEntity)obj;
                result = EvlaTecId != 0 && entity.EvlaTecId.Equals(EvlaTecId);
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Unsaved entities (id 0) fall back to reference hashing so distinct new rows do not
            // collide.
            return EvlaTecId == 0 ? base.GetHashCode() : EvlaTecId.GetHashCode();
        }
    }
}
