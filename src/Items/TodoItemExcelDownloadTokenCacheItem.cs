/*
 * Cache entry holding a single token string, marked serializable.
 */
using System;

namespace Jalrinix.Todo.Items {
    [Serializable]
    public class TodoItemExcelDownloadTokenCacheItem {
        public string Token { get; set; }
    }
}
