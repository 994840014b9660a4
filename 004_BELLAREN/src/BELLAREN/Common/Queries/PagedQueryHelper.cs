/*
 * Static helpers that turn paging, sorting and filter DTOs into the data layer's PageInfo,
 * DataQuerySort and DataQuery types. They also build PagedResultDto responses from a data page.
 * BuildPagedResponse converts each domain item and hands over to BuildResponse. The extension
 * BuildResponse fills in the items and works out the paging figures from the requested page size
 * and the total item count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BELLAREN.Infrastructure.Commands.Dto;

using DataQuery = BELLAREN.Data.Core.DataQuery;
using DataQueryColumnValueType = BELLAREN.Data.Core.DataQueryColumnValueType;
using DataQuerySort = BELLAREN.Data.Core.DataQuerySort;
using DataQuerySortType = BELLAREN.Data.Core.DataQuerySortType;
using PageInfo = BELLAREN.Data.Core.PageInfo;
using PageBase = BELLAREN.Data.Core.PageBase;
using DataQueryJoin = BELLAREN.Data.Core.DataQueryJoin;
using DataQueryColumn = BELLAREN.Data.Core.DataQueryColumn;

namespace BELLAREN.Common.Queries
{
    /// <summary>
    /// Helper to maintain backward compatible. This class is used for modules which use the old paging architecture (old and static).
    /// </summary>
    public static class PagedQueryHelper
    {
        /// <summary>
        /// requestPageInfo must not be null, because its properties are read directly.
        /// </summary>
        public static PageInfo ConvertToPageInfo(PageInfoRequestDto requestPageInfo)
        {
            return new PageInfo()
            {
                PageNumber = requestPageInfo.PageNumber,
                PageSize = requestPageInfo.PageSize
            };
        }

        public static PagedResultDto<TDto> BuildPagedResponse<TDomain, TDto>(BELLAREN.Data.Core.Page<TDomain> pagedData, PageInfoRequestDto pagedRequest, Func<TDomain, TDto> convertFunction)
        {
            // A null page gives a null result rather than an empty one; otherwise items are
            // converted one by one in page order.
            if (pagedData != null)
            {
                List<TDto> items = new List<TDto>();

                foreach (TDomain item in pagedData.Items)
                {
                    TDto lastItem = convertFunction(item);

                    items.Add(lastItem);
                }

                return BuildResponse(pagedData, pagedRequest, items);
            }

            return null;
        }

        public static PagedResultDto<T> BuildResponse<T>(PageBase pagedResult, PageInfoRequestDto pagedRequest, IList<T> Items)
        {
            PagedResultDto<T> res = new PagedResultDto<T>();

            // The total comes from the data page, not from the converted items, so PagesCount
            // covers the whole result set.
            res.BuildResponse(pagedResult.TotalItems, pagedRequest, Items);

            return res;
        }

        /// <summary>
        /// Build the common response for pagin queries.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res"></param>
        /// <param name="totalItemsCount"></param>
        /// <param name="pi"></param>
        /// <param name="Items"></param>
        public static void BuildResponse<T>(this PagedResultDto<T> res, int totalItemsCount, PageInfoRequestDto pi, IList<T> Items)
        {
            res.Items = Items;

            // With no page info or a PageSize of 0 or less, only Items is set and PageInfo keeps
            // the value it had.
            if (pi != null && pi.PageSize > 0)
            {
                // Example: page 3, size 10 and 25 items in total give IndexStart 20 and PagesCount
                // ceil(2.5) = 3; the decimal casts stop the integer division from truncating to 2.
                res.PageInfo = new PageInfoResponseDto()
                {
                    PageNumber = pi.PageNumber,
                    PageSize = pi.PageSize,
                    IndexStart = (pi.PageNumber - 1) * pi.PageSize,
                    TotalItems = totalItemsCount,
                    PagesCount = (int)Math.Ceiling((decimal)totalItemsCount / (decimal)pi.PageSize)
                };
                // IndexEnd is the start plus the items actually returned, so the last page above
                // ends at 20 + 5 = 25, not 30.
                res.PageInfo.IndexEnd = res.PageInfo.IndexStart + res.Items.Count;
            }
        }

        /// <summary>
        /// A null array gives an empty array. Each sort is ascending unless its type is "DESC" or
        /// "DESCENDENT" in any letter case, so "desc" sorts descending and any other text
        /// ascending.
        /// </summary>
        public static DataQuerySort[] ConvertToDataQuerySort(PagedQuerySort[] pagedQuerySorts)
        {
            IList<DataQuerySort> querySorts = new List<DataQuerySort>();
            if (pagedQuerySorts != null)
            {
                foreach (var pagedQuerySort in pagedQuerySorts)
                {
                    var sort = new DataQuerySort()
                    {
                        Column = pagedQuerySort.PropertyColumn,
                        Sort = DataQuerySortType.ASC
                    };
                    if (!string.IsNullOrEmpty(pagedQuerySort.PropertySortType))
                    {
                        if (pagedQuerySort.PropertySortType.ToUpper() == "DESC" || pagedQuerySort.PropertySortType.ToUpper() == "DESCENDENT")
                        {
                            sort.Sort = DataQuerySortType.DESC;
                        }
                    }
                    querySorts.Add(sort);
                }
            }
            return querySorts.ToArray();

        }
        /// <summary>
        /// Unlike PagedDataQueryHelper, column names are not capitalised, an empty filter type
        /// defaults to EQ, BOOL values are converted, and STRING[] has no case of its own.
        /// </summary>
        public static DataQuery ConvertToDataQuery(PagedQueryFilterProperty[] pagedQueryFilters, DataQueryJoin queryJoin)
        {
            var dataQuery = new DataQuery();
            dataQuery.Join = queryJoin;
            if (pagedQueryFilters != null)
            {
                foreach (var pagedQueryFilter in pagedQueryFilters)
                {
                    var column = new DataQueryColumn()
                    {
                        Column = pagedQueryFilter.PropertyColumn,
                        ValueType = string.IsNullOrEmpty(pagedQueryFilter.PropertyFilterType) ? DataQueryColumnValueType.EQ : EnumHelper.GetEnumValue<DataQueryColumnValueType>(pagedQueryFilter.PropertyFilterType)
                    };

                    switch (pagedQueryFilter.PropertyValueType?.ToUpper())
                    {
                        case "DATETIME":
                        case "DATE":
                            column.Value = Convert.ToDateTime(pagedQueryFilter.PropertyValue);
                            break;
                        case "BOOL":
                            // Convert.ToBoolean accepts "true" or "False" in any case, gives false
                            // for null, and throws FormatException for text such as "1".
                            column.Value = Convert.ToBoolean(pagedQueryFilter.PropertyValue);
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
