/*
 * Extension helpers for language codes, grouping jobs by customer, date text conversion, null
 * checks and task-type mapping. They also include two passes that lay out overlapping Agenda
 * entries for display. GetOverlappingGroups collects agendas into groups keyed by the hour they
 * start, and SetOverlappingStatus writes each agenda's Overlapping position from the same
 * neighbour tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
namespace  Chronos
{
    public static class  Extentions
    {
        /// <summary>
        /// Languages.de gives "de-DE": the enum name, a hyphen, then the name in upper case.
        /// </summary>
        public static String ToLanguageCode(this Languages lang)
        {
            string code = lang.ToString();
            return code + "-" + code.ToUpper();
        }


        /// <summary>
        /// Rows (customer 1, job 10, task 1), (1, 10, 2) and (2, 20, 3) give two customers.
        /// Customer 1 keeps one job, the task-1 row, and customer 2 keeps one job. The first row of
        /// each customer and job wins, and order follows first appearance.
        /// </summary>
        public static List<Customer> ToCustomers(this List<Job> jobs)
        {
            return (from x in jobs
            select new Customer()
            {
                CustomerDescription = x.CustomerDescription,
                CustomerID = x.CustomerID,
                Jobs =
                    (from y in (from y in jobs where y.CustomerID == x.CustomerID select y).GroupBy(y => y.JobID)
                     select y.First()).ToList()
            }).GroupBy(x => x.CustomerID).Select(x => x.First()).ToList();
        }

        /// <summary>
        /// Writes the value unchanged in "dd.MM.yyyy HH:mm:ss" with the invariant culture, without
        /// any time-zone conversion, and plHelper is not used.
        /// </summary>
        public static string ToUtcDateString(this DateTime date, IPlatformHelper plHelper)
        {
            return date.ToString(Helpers.DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Accepts the full date-time pattern or the date-only pattern, which gives midnight. Any
        /// other text throws FormatException.
        /// </summary>
        public static DateTime ToLocalDate(this string dateString, IPlatformHelper plHelper = null)
        {
           return DateTime.ParseExact(dateString, new string[] { Helpers.DateTimeFormat,Helpers.DateFormat},
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
        }


        /// <summary>
        /// Because of covariance, any list of reference types can be passed, but a list of value
        /// types such as List&lt;int&gt; cannot.
        /// </summary>
        public static bool IsNullOrEmpty(this IEnumerable<object> list)
        {
            return list == null || (list != null && list.Count() == 0);
        }

        public static bool IsNull(this string text)
        {
            // True for null, empty or whitespace-only text.
            return string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text);
        }

        public static Chronos.TaskType ToEnum(this string type)
        {
            if(type.IsNull())
                return Chronos.TaskType.Unknown;

            // Matching is exact and case-sensitive, so "Work" maps to Unknown.
            switch (type)
            {
                case "sickleave":
                    return Chronos.TaskType.Sick;
                case "vacation":
                    return Chronos.TaskType.Holiday;
                case "work":
                    return Chronos.TaskType.Work;
            }
            return Chronos.TaskType.Unknown;
        }

        /// <summary>
        /// Groups agendas that overlap, keyed by the start hour of the agenda that opens the group.
        /// overlapLeft starts earlier and ends after this one starts, same starts at the identical
        /// time, and overlapRight starts inside this one's span. Only the first match of each test
        /// in list order counts. For A 9:00–10:00 and B 9:30–10:30, A has overlapRight B and no
        /// further right neighbour, so hour 9 gets {A, B}, and B is later skipped. An agenda with
        /// only a left neighbour, or with both a same-start and a right neighbour, adds no group of
        /// its own.
        /// </summary>
        public static Dictionary<int,List<Agenda>> GetOverlappingGroups(this List<Agenda> agendas)
        {
            var dim = new Dictionary<int, List<Agenda>>();

            for (int i = 0; i < agendas.Count; i++)
            {
                var agenda = agendas[i];
                // Skips an agenda that an earlier group already holds, so each one is placed at
                // most once through this check.
                if (!dim.Any(x => x.Value.Contains(agenda)))
                {
                    var overlapLeft = agendas.FirstOrDefault(x => agenda.DateBegin < x.DateEnd && agenda.DateBegin > x.DateBegin);
                    var same = agendas.FirstOrDefault(x => x.DateBegin == agenda.DateBegin && x !=agenda && x != overlapLeft);
                    var overlapRight = agendas.FirstOrDefault(x => agenda.DateBegin < x.DateBegin && agenda.DateEnd > x.DateBegin);

                    if (overlapLeft == null && same == null && overlapRight == null)
                    {
                        AddToHour(dim, agenda.DateBegin.Hour, new List<Agenda>() { agenda });
                    }
                    else if (same != null && overlapRight == null)
                    {
                        // Pulls in at most one more agenda that starts inside the same-start
                        // partner's span, giving groups of up to three.
                        var overlapSame = agendas.FirstOrDefault(x => same.DateBegin < x.DateBegin && same.DateEnd > x.DateBegin);
                        if (overlapSame != null)
                        {
                            AddToHour(dim, agenda.DateBegin.Hour, new List<Agenda>() { agenda, same, overlapSame });
                        }else
                        {
                            AddToHour(dim, agenda.DateBegin.Hour, new List<Agenda>() { agenda, same });
                        }
                    }
                    else if (same == null && overlapRight != null) {


                        // Follows the chain one step further: an agenda that starts inside
                        // overlapRight's span joins as the third member.
                        var right = agendas.FirstOrDefault(x => overlapRight.DateBegin < x.DateBegin && overlapRight.DateEnd > x.DateBegin);
                        if (right != null)
                        {
                            AddToHour(dim, agenda.DateBegin.Hour, new List<Agenda>() { agenda, overlapRight, right });
                        }else
                        {
                            AddToHour(dim, agenda.DateBegin.Hour, new List<Agenda>() { agenda, overlapRight});
                        }


                    
                    }

                }
            }

            return dim;
        }

        /// <summary>
        /// Groups that begin in the same hour share its entry, so two separate agendas in one hour
        /// don't take the same key twice.
        /// </summary>
        static void AddToHour(Dictionary<int, List<Agenda>> dim, int hour, List<Agenda> group)
        {
            if (dim.ContainsKey(hour))
                dim[hour].AddRange(group);
            else
                dim.Add(hour, group);
        }

        /// <summary>
        /// Writes each agenda's Overlapping position from the same three neighbour tests. Later
        /// iterations can overwrite positions set earlier. For A 9:00–10:00 and B 9:30–10:30, both
        /// passes give A HalfLeft and B HalfRight. The first matching branch below wins, so their
        /// order decides the layout.
        /// </summary>
        public static void SetOverlappingStatus(this List<Agenda> agendas)
        {

            for (int i = 0; i < agendas.Count; i++)
            {
                var agenda = agendas[i];

                var overlapLeft = agendas.FirstOrDefault(x => agenda.DateBegin < x.DateEnd && agenda.DateBegin > x.DateBegin);
                var same = agendas.FirstOrDefault(x => x.DateBegin == agenda.DateBegin && x != agenda && x != overlapLeft);
                var overlapRight = agendas.FirstOrDefault(x => agenda.DateBegin < x.DateBegin && agenda.DateEnd > x.DateBegin);

                // A same-start partner that already has a position is handled as the left
                // neighbour, so the current agenda is placed beside it instead of being paired
                // with it again.
                if (same != null && same.Overlapping != null)
                {
                    overlapLeft = same;
                    same = null;
                }

                // Keeps an agenda already set to Right next to a Center neighbour. Without this
                // skip, the branches below would reassign both and undo the three-column layout.
                if (overlapLeft !=null && overlapLeft.Overlapping == Overlapping.Center && agenda.Overlapping==Overlapping.Right)
                {
                    continue;
                }

                  


                // A left neighbour plus a same-start partner gives three columns, with this agenda
                // in the middle.
                if (same != null && overlapLeft != null)
                {
                    agenda.Overlapping = Overlapping.Center;
                    same.Overlapping = Overlapping.Right;
                    overlapLeft.Overlapping = Overlapping.Left;
                }
                else if (overlapRight != null && overlapLeft != null)
                {
                    agenda.Overlapping = Overlapping.Center;
                    overlapRight.Overlapping = Overlapping.Right;
                    overlapLeft.Overlapping = Overlapping.Left;
                }
                else if (overlapLeft !=null && overlapRight == null)
                {
                    agenda.Overlapping = Overlapping.HalfRight;
                    overlapLeft.Overlapping =Overlapping.HalfLeft;
                }
                else if (same != null && overlapRight !=null)
                    {
                       agenda.Overlapping= Overlapping.Left;
                       same.Overlapping=Overlapping.Center;
                       overlapRight.Overlapping=Overlapping.Right;
                    }
                else if (same != null && overlapRight==null)
                {
                    agenda.Overlapping = Overlapping.HalfLeft;
                    same.Overlapping = Overlapping.HalfRight;
                    }

                else if (same==null && overlapRight !=null)
                {

                    // With a further agenda starting inside overlapRight's span, the three take
                    // Left, Center and Right. Otherwise the pair splits into halves.
                    var right = agendas.FirstOrDefault(x => overlapRight.DateBegin < x.DateBegin && overlapRight.DateEnd > x.DateBegin);
                    if (right !=null)
                    {
                        agenda.Overlapping = Overlapping.Left;
                        overlapRight.Overlapping = Overlapping.Center;
                        right.Overlapping = Overlapping.Right;
                    }else
                    {
                        agenda.Overlapping = Overlapping.HalfLeft;
                        overlapRight.Overlapping = Overlapping.HalfRight;
                    }
                }
                else
                {
                    // Also resets an agenda that had a position from an earlier iteration but no
                    // longer matches any neighbour test.
                    agenda.Overlapping = Overlapping.None;
                }


            }

        }
    }



}
