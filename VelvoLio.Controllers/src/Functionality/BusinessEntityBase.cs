/*
 * Abstract base for stored entities: raises property-change notifications and has an integer ID
 * that is the SQLite primary key and skipped by XML serialization.
 */
using VelvoLio.Interface;
using MvvmHelpers;
using SQLite;
using System.Xml.Serialization;

namespace VelvoLio.Controllers.Functionality
{
    public abstract class BusinessEntityBase : ObservableObject, IBusinessEntity
    {
        public BusinessEntityBase()
        {
        }

        [PrimaryKey, XmlIgnore]
        public int ID { get; set; }
    }
}
