/*
 * Keeps a list of forbidden words, bucketed by the hash of each word's first character, and scans
 * text against it. Words come either from a text file split on newlines, commas and spaces, or
 * from the values of a dictionary; both loaders append to the same buckets, so repeated loads add
 * entries and duplicates. The first FindSlang gives a yes/no answer for a match anywhere in the
 * text, while the second also reports each match's start and end positions.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Text;
using JellyBubble;


namespace JellyBubble
{
    public class SlangInfo
    {
        /// <summary>
        /// Key is a first character's hash; the value lists every loaded word whose first character
        /// has that hash, in load order.
        /// </summary>
        Dictionary<int, List<string>> _slangs;

        public SlangInfo()
        {
            _slangs = new Dictionary<int, List<string>>();
        }

        public bool LoadSlangs(string filePath)
        {
            // Each character is a separate delimiter: newline, carriage return, comma and space.
            const string delimiter = "\n\r, ";
            char[] delimiters = delimiter.ToCharArray();

            FileStream fs = File.OpenRead(filePath);
            bool is_success = false;

            try
            {
                if (fs != null && fs.CanRead)
                {
                    string line;
                    int i, hash_code;

                    // The true flag lets a byte-order mark pick the encoding; without one, UTF-8
                    // is used.
                    StreamReader reader = new StreamReader(fs, Encoding.UTF8, true, 2048);

                    try
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            // RemoveEmptyEntries drops the blanks produced by consecutive
                            // delimiters, so "a,, b" gives ["a", "b"].
                            string[]    words = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

                            for (i = 0; i < words.Length; ++i)
                            {                            
                                if (words[i].Length > 0)
                                {
                                    // 비속어의 첫글자만 해쉬를 해놓는다
                                    hash_code = words[i][0].GetHashCode();

                                    if (!_slangs.ContainsKey(hash_code))
                                        _slangs.Add(hash_code, new List<string>());

                                    _slangs[hash_code].Add(words[i]);

                                }
                            }
                        }

                        // Reached only if reading finishes without an exception; an exception
                        // propagates after the finally blocks close the streams.
                        is_success = true;
                    }
                    finally
                    {
                        reader.Close();
                        fs.Close(); 
                    }
                }
            }
            finally
            {
                fs.Close();
            }
            return is_success;

        }

        public bool LoadSlangs(Dictionary<uint, string> forbiddenStrings)
        {
            int hash_code;
            bool is_success = false;

            foreach (var pair in forbiddenStrings)
            {
                // Empty values are skipped because they have no first character to bucket on; the
                // dictionary keys are not stored.
                if (pair.Value.Length > 0)
                {
                    // 비속어의 첫글자만 해쉬를 해놓는다
                    hash_code = pair.Value[0].GetHashCode();
                    if (!_slangs.ContainsKey(hash_code))
                        _slangs.Add(hash_code, new List<string>());

                    _slangs[hash_code].Add(pair.Value);

                }
            }

            return is_success;
        }

        /// <summary>
        /// For each position in word, looks up the bucket for that character and tests whether any
        /// listed word occurs anywhere in word; the first hit returns true. Example: with "bad"
        /// loaded, "so bad" reaches the 'b' bucket at index 3 and Contains succeeds.
        /// </summary>
        public bool FindSlang(string word)
        {
            if (_slangs != null)
            {
                for (int i = 0; i < word.Length; i++)
                {
                    int hash_code  = word[i].GetHashCode();

                    List<string> list = null;
                    if (_slangs.TryGetValue(hash_code, out list))
                    {
                        foreach (string slang in list)
                        {
                            if (word.Contains(slang))
                                return true;
                        }

                        
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// Collects each match as a start index and an exclusive end index in posSlangs, reusing
        /// existing entries before appending, and sets cntFilter to the number found; with no match
        /// it returns false and leaves cntFilter unchanged.
        /// </summary>
        public bool FindSlang(string word, ref List<Pair<int,int>> posSlangs, ref int cntFilter)
        {
            int i, j, hash_code;
            int            cntFind = 0;

            if (_slangs != null)
            {
                for (i = 0; i < word.Length; i++)
                {
                    hash_code = word[i].GetHashCode();

                    List<string> list = null;
                    if (_slangs.TryGetValue(hash_code, out list))
                    {
                        bool            is_find = false;
                        // Marks where this position's matches begin in posSlangs, so only they
                        // decide how far to skip.
                        int                pos_neg_start = cntFind;

                        foreach (string slang in list)
                        {
                            // IndexOf from i returning i means the word starts exactly at this
                            // position, not somewhere later.
                            if (word.IndexOf(slang, i, StringComparison.Ordinal) == i && slang.Length > 0)
                            {
                                // posSlangs grows only when needed; entries past cntFilter can
                                // remain from earlier calls, so results are bounded by cntFilter,
                                // not by posSlangs.Count.
                                if (cntFind >= posSlangs.Count)
                                    posSlangs.Add(new Pair<int, int>());
                                
                                posSlangs[cntFind].First = i;
                                posSlangs[cntFind++].Second = i + slang.Length;

                                if (!is_find)
                                    is_find = true;
                            }
                        }

                        if (is_find)
                        {
                            int     end = 0;
                            // Takes the farthest end among the matches starting here, minus one,
                            // because the for loop's increment then moves past it.
                            for (j = pos_neg_start; j < cntFind; j++)
                                end = Math.Max(end, posSlangs[j].Second - 1);

                            // Example: "abcd" with "bc" loaded matches at i=1, giving the pair
                            // (1,3) and end=2, and scanning resumes at index 3, so matches
                            // starting inside a found word are skipped.
                            i = end;

                        }

                    }
                }
            }

            if (cntFind > 0)
            {
                cntFilter = cntFind;
                return true;
            }
            
            return false;
        }

    }
}
