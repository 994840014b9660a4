/*
 * Converts paged-query filter DTOs into a DataQuery with one DataQueryColumn per filter under the
 * given join. By default each filter's column name is capitalised, and the change is written back
 * to the filter object. The filter type must name a DataQueryColumnValueType member. Values are
 * converted according to the stated value type, using the injected JSON serializer for string
 * arrays.
 */
using System;
using BELLAREN.Data.Core;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands.Dto;

namespace BELLAREN.Common.Queries
{
    public class PagedDataQueryHelper
    {
        readonly IJsonDataSerializer _jsonDataSerializer;
        public PagedDataQueryHelper(IJsonDataSerializer jsonDataSerializer)
        {
            _jsonDataSerializer = jsonDataSerializer;
        }

        public DataQuery ConvertToDataQuery(PagedQueryFilterProperty[] pagedQueryFilters, DataQueryJoin queryJoin, bool firstToUper = true)
        {
            var dataQuery = new DataQuery();
            dataQuery.Join = queryJoin;
            if (pagedQueryFilters != null)
            {
                foreach (var pagedQueryFilter in pagedQueryFilters)
                {
                    // If door passWay ex use the same view query filter for multiple domain tables
                    if (firstToUper && char.IsLower(pagedQueryFilter.PropertyColumn[0]))
                    {
                        // Only the first letter changes: "firstName" becomes "FirstName".
                        pagedQueryFilter.PropertyColumn = char.ToUpper(pagedQueryFilter.PropertyColumn[0]) + pagedQueryFilter.PropertyColumn.Substring(1);
                    }
                    // GetEnumValue throws when PropertyFilterType is null or not an exact member
                    // name; unlike PagedQueryHelper, there is no EQ default here.
                    var column = new DataQueryColumn()
                    {
                        Column = pagedQueryFilter.PropertyColumn,
                        ValueType = EnumHelper.GetEnumValue<DataQueryColumnValueType>(pagedQueryFilter.PropertyFilterType)
                        
                    };

                    // Type names match regardless of case; a null or unknown PropertyValueType
                    // falls to default and keeps the raw string.
                    switch (pagedQueryFilter.PropertyValueType?.ToUpper())
                    {
                        case "DATETIME":
                        case "DATE":
                            // Convert.ToDateTime parses with the current culture and gives
                            // DateTime.MinValue for a null string.
                            column.Value = Convert.ToDateTime(pagedQueryFilter.PropertyValue);
                            break;
                        case "STRING[]":
                            // PropertyValue must then hold a JSON array of strings, for example
                            // ["a","b"].
                            column.Value = _jsonDataSerializer.Deserialize<string[]>(pagedQueryFilter.PropertyValue);
                            break;
                        default:
                            column.Value = pagedQueryFilter.PropertyValue;
                            break;
                    }

                    dataQuery.Columns.Add(column);
                }
            }
            return dataQuery;
        }
    }
}
