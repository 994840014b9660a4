/*
 * Checks a view query's filters and sorts against view type T and renames each column to the name
 * given by T's view attributes. A column is matched to a property of T by name, ignoring case. An
 * unknown name, or a property without the needed attribute, throws and rejects the whole request.
 */
using BELLAREN.Infrastructure.Commands.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BELLAREN.Common.Queries
{
    public static class ViewHelper
    {
        /// <summary>
        /// viewQuery is changed in place; null or empty arrays come back as empty arrays.
        /// Conjunction and disjunction filters both require ViewFilterPropertyAttribute.
        /// </summary>
        public static void MatchProperties<T>(QueryViewRequestBase viewQuery)
        {
            viewQuery.FiltersConjunction = Match<T>(viewQuery.FiltersConjunction);
            viewQuery.FiltersDisjunction = Match<T>(viewQuery.FiltersDisjunction);
            viewQuery.Sort = Match<T>(viewQuery.Sort);
        }

        private static PagedQueryFilterProperty[] Match<T>(PagedQueryFilterProperty[] filters)
        {
            var result = new List<PagedQueryFilterProperty>();
            if (filters != null && filters.Length > 0)
            {
                foreach (var filter in filters)
                {
                    // Both names are lowercased, so "firstname" matches FirstName; if two
                    // properties differ only by case, the first one found is used.
                    var property = typeof(T).GetProperties().Where(x => x.Name.ToLower() == filter.PropertyColumn.ToLower()).FirstOrDefault();

                    if (property != null)
                    {
                        var propertyAttribute = property.GetCustomAttribute<ViewFilterPropertyAttribute>();

                        if (propertyAttribute != null)
                        {
                            // The filter object itself is changed, so the caller's array element
                            // now carries the attribute's column name.
                            filter.PropertyColumn = propertyAttribute.PropertyName;

                            result.Add(filter);
                        }
                        else
                        {
                            throw new Exception("The property " + filter.PropertyColumn + " has not the adequate attribute");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("There is no a valid property (case incensitive) with name: " + filter.PropertyColumn);
                    }
                }
            }
            return result.ToArray();
        }

        private static PagedQuerySort[] Match<T>(PagedQuerySort[] sorts)
        {
            var result = new List<PagedQuerySort>();
            if (sorts != null && sorts.Length > 0)
            {
                foreach (var sort in sorts)
                {
                    var property = typeof(T).GetProperties().Where(x => x.Name.ToLower() == sort.PropertyColumn.ToLower()).FirstOrDefault();

                    if (property != null)
                    {
                        // Sorting needs its own attribute, so a property can be filterable without
                        // being sortable.
                        var propertyAttribute = property.GetCustomAttribute<ViewSortPropertyAttribute>();

                        if (propertyAttribute != null)
                        {
                            sort.PropertyColumn = propertyAttribute.PropertyName;

                            result.Add(sort);
                        }
                        else
                        {
                            throw new Exception("The property " + sort.PropertyColumn + " has not the adequate attribute");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("There is no a valid property (case incensitive) with name: " + sort.PropertyColumn);
                    }
                }
            }
            return result.ToArray();
        }
    }

}
