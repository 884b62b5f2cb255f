/*
 * Stores one project member as a SQLite row and turns the comma-separated job_ids and
 * job_custom_titles strings into lists. GetTag pairs the two lists by position to find the custom
 * title for a job id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace com.dallato.app.Po
{
    public class ProjectMember : IEntity
    {
        #region IEntity 成员

        public string GetPoName()
        {
            return "ProjectMember";
        }

        #endregion

        #region IEntity 成员

        [PrimaryKey]
        public long id { get; set; }

        public long project_id { get; set; }

        public long user_id { get; set; }

        public string name { get; set; }

        public long phone_num { get; set; }

        public string job_ids { get; set; }

        public string job_custom_titles { get; set; }

        public byte role { get; set; }

        public DateTime create_time { get; set; }

        public DateTime update_time { get; set; }

        public byte status { get; set; }

        public bool is_manager { get; set; }

        public bool hide_phone_num { get; set; }

        public long admin_userid { get; set; }

        public byte canCall { get; set; }

        #endregion


        /// <summary>
        /// Splits on commas, drops empty pieces and parses each piece as a long. Null or empty
        /// gives an empty list. A non-numeric piece makes long.Parse throw, which GetTag catches.
        /// </summary>
        public List<long> GetJobIds()
        {
            if (string.IsNullOrEmpty(job_ids)) return new List<long>();
            return job_ids.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(j => long.Parse(j)).ToList();
        }

        /// <summary>
        /// Unlike GetJobIds, this keeps empty pieces, so "a,,b" yields three entries with an empty
        /// middle one.
        /// </summary>
        public List<string> GetJobTags()
        {
            if (string.IsNullOrEmpty(job_custom_titles)) return new List<string>();
            return job_custom_titles.Split(",".ToCharArray()).ToList();
        }

        /// <summary>
        /// 根据职位ID，获取职位称呼
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public string GetTag(long jobId)
        {
            try
            {
                List<long> ids = this.GetJobIds();
                List<string> tags = this.GetJobTags();
                // For a jobId that is not in the list, index is -1. The count check then passes,
                // and tags[-1] throws, which the catch turns into an empty string.
                int index = ids.IndexOf(jobId);

                // Example: job_ids "3,7", job_custom_titles "lead,cook", jobId 7 gives index 1.
                // Count 2 >= 2, so "cook" is returned. With only one tag, the check fails and ""
                // is returned.
                if (tags.Count >= index + 1)
                    return tags[index];
            }
            catch { };

            return "";
        }
    }
}
