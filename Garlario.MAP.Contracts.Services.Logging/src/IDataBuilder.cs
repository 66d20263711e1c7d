/*
 * Fluent contract for collecting keyed data, where each Add overload returns a builder so calls
 * chain; it accepts a string, object or enumerable under a key, or an exception, each with
 * optional string attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Garlario.MAP.Contracts.Services.Logging
{
    public interface IDataBuilder
    {
        IDataBuilder Add(string key, IEnumerable allItems, IDictionary<string, string> dataAttributes = null);
        IDataBuilder Add(AggregateException aggregateException, IDictionary<string, string> dataAttributes = null);
        IDataBuilder Add(Exception exception, IDictionary<string, string> dataAttributes = null);
        IDataBuilder Add(string key, object value, IDictionary<string, string> dataAttributes = null);
        IDataBuilder Add(string key, string value, IDictionary<string, string> dataAttributes = null);
    }
}
