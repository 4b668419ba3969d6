/*
 * A state machine in which Transit only queues the next state, and the switch happens on the
 * following Tick. That Tick sets entering for exactly one call, and elapsed counts TickClock time
 * since the switch.
 */
using System;
using Solrotix.Chrono;

namespace Solrotix {
	public class FiniteState<T> {
		public FiniteState(T initialState) {
			m_initialState = initialState;
			Init();
		}
		
		private void Init() {
			m_currState = m_initialState;
			m_nextState = m_initialState;
			m_transitTime = TickClock.now;
			
			// Makes the first Tick report entering for the initial state.
			m_toTransit = true;
			m_entering = false;
		}
		
		public T current {
			get { return m_currState; }
		}
		
		public bool entering {
			get { return m_entering; }
		}
		
		public uint elapsed {
			get { return TickClock.now - m_transitTime; }
		}
		
		public void Transit(T newState) {
			// If Transit is called several times before a Tick, only the last state is applied.
			m_nextState = newState;
			m_toTransit = true;
		}
		
		public T Tick() {
			if (m_toTransit) {
				m_currState = m_nextState;
				m_transitTime = TickClock.now;
				m_toTransit = false;
				m_entering = true;
			} else {
				m_entering = false;
			}
			
			return m_currState;
		}
		
		// private fields
		private T m_initialState;
		private T m_currState;
		private T m_nextState;
		private UInt32 m_transitTime;
		private bool m_toTransit;
		private bool m_entering;
	}
}
