/*
 * Holds an image path plus optional identity data. It can carry an id and index for an image found
 * through a connection, a key for one found by file name, or only a path. Index and Key are fixed
 * at construction, while Path, Id and Label stay writable.
 */
using System;

namespace App {
    public class PageImage {
        private string path;
        private System.Guid id;
        private int index;
        private string key;
        private string label;
        /// <summary>
        /// PageImageLoader.Resolve passes the connection id as index, so Index records which
        /// connection produced the image.
        /// </summary>
        public PageImage(string path, System.Guid id, int index) {
            this.path = path;
            this.id = id;
            this.index = index;
        }
        /// <summary>
        /// Index is set to -1 because no connection applies, and the key holds the file name that
        /// was searched for.
        /// </summary>
        public PageImage(string path, string key) {
            this.path = path;
            index = -1;
            this.key = key;
        }
        /// <summary>
        /// Index is -1 and Key is null, so callers can tell a plain path from the other two kinds.
        /// </summary>
        public PageImage(string path) {
            this.path = path;
            index = -1;
            key = null;
        }
        public string Path {
            get {
                return path;
            }
            set {
                path = value;
            }
        }
        public System.Guid Id {
            get {
                return id;
            }
            set {
                id = value;
            }
        }
        public int Index {
            get {
                return index;
            }
        }
        public string Key {
            get {
                return key;
            }
        }
        public string Label {
            get {
                return label;
            }
            set {
                label = value;
            }
        }
    }
}
