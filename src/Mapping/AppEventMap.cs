/*
 * Maps application event log rows in SER_EVENT_LOG, each recording the event's type, time, user
 * and detail text.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AppEventMap : ClassMap<AppEventModel>
{
    public AppEventMap()
    {
        Table("SER_EVENT_LOG");

        Id(x => x.Id).Column("SER_EVENT_LOG_ID");

        this.Map(x => x.Type).Column("EVENT_TYPE");
        this.Map(x => x.On).Column("EVENT_DATE");
        this.Map(x => x.Username).Column("EVENT_USER");
        this.Map(x => x.Text).Column("EVENT_DETAIL");

        // The metadata, record type and record id tie an event to some record only as plain
        // values, without a mapped reference.
        this.Map(x => x.Data).Column("EVENT_META_DATA");
        this.Map(x => x.RecordType).Column("EVENT_RECORD_TYPE");
        this.Map(x => x.RecordId).Column("EVENT_RECORD_ID");
        this.Map(x => x.Source).Column("EVENT_SOURCE");
    }
}
