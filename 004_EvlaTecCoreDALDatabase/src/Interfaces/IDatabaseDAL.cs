using AppSpedCore.Interfaces.Entities;
using System.Collections.Generic;

namespace EvlaTec.Core.DAL.Database.Interfaces
{
    /// <summary>
    /// Interface que define todos os métodos de DAL para uma entidade
    /// </summary>
    /// <typeparam name="TEntity">Entidade que derive de "BaseEntity"</typeparam>
    public interface IDatabaseDAL<TEntity> where TEntity : IBaseEntity
    {
        /// <summary>
        /// Método para criar a entidade no banco
        /// </summary>
        void Create(TEntity entity);

        /// <summary>
        /// Método para criar todas as entidades no banco
        /// </summary>
        void CreateAll(IEnumerable<TEntity> entities);

        /// <summary>
        /// Método para recuperar uma entidade do banco por seu id (appsped)
        /// </summary>
        /// <param name="id">id da entidade (appsped)</param>
        TEntity Read(int id);

        /// <summary>
        /// Returns one entity whose named property equals the value.
        /// </summary>
        TEntity Read(string value, string propertyName);

        /// <summary>
        /// Returns every stored entity of this type; empty when there are none.
        /// </summary>
        IReadOnlyList<TEntity> ReadAll();

        /// <summary>
        /// Método para recuperar todas as entidades por um valor e propriedade escolhida
        /// </summary>
        /// <param name="value">Valor para comparação</param>
        /// <param name="propertyName">Nome da propriedade da entidade (case sensitive. Utilizar "nameof")</param>
        IReadOnlyList<TEntity> ReadAll(string value, string propertyName);

        /// <summary>
        /// Método para atualizar uma entidade do banco
        /// </summary>
        void Update(TEntity entity);

        /// <summary>
        /// Método para apagar a entidade no banco
        /// </summary>
        void Delete(TEntity entity);

        /// <summary>
        /// Método para apagar uma lista de entidades por um valor e propriedade escolhida
        /// </summary>
        /// <param name="value">Valor para pesquisar</param>
        /// <param name="propertyName">Nome da propriedade (IGNORE CASE)</param>
        void Delete(string value, string propertyName);

        /// <summary>
        /// Deletes every row of this entity type, not filtered by any value.
        /// </summary>
        void DeleteAll();
    }
}
